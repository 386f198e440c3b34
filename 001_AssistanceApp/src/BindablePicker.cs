/*
 * Picker fed by a list of arbitrary objects. Setting ItemsSource copies the items into a list and
 * fills Items with each item's DisplayMemberPath text. SelectedValue reads SelectedValuePath from
 * the item at SelectedIndex. Both go through Member, so row positions and list positions stay
 * aligned.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace AssistanceApp
{
    /// <summary>
    /// Picker over a list of objects: each row shows the item's DisplayMemberPath property, and
    /// SelectedValue is the selected item's SelectedValuePath property.
    /// </summary>
    public class BindablePicker : Picker
    {
        List<object> source = new List<object>();

        public string DisplayMemberPath { get; set; }
        public string SelectedValuePath { get; set; }
        public bool HasBorder { get; set; }

        public new IEnumerable ItemsSource
        {
            get { return source; }
            set
            {
                // DisplayMemberPath must be set before this setter runs, because rows are labelled
                // only here.
                source = value == null ? new List<object>() : value.Cast<object>().ToList();
                Items.Clear();
                foreach (var item in source)
                {
                    Items.Add(System.Convert.ToString(Member(item, DisplayMemberPath)));
                }
            }
        }

        public object SelectedValue
        {
            // An out-of-range index gives null, e.g. -1 when nothing is selected.
            get { return SelectedIndex < 0 || SelectedIndex >= source.Count ? null : Member(source[SelectedIndex], SelectedValuePath); }
        }

        static object Member(object item, string path)
        {
            // An empty path yields the item itself. An unknown property name yields null, which
            // Convert.ToString turns into an empty row.
            if (item == null || string.IsNullOrEmpty(path)) return item;
            return item.GetType().GetProperty(path)?.GetValue(item);
        }
    }
}
