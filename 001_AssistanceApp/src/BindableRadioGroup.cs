using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace AssistanceApp.CustomControls
{
    /// <summary>
    /// A column of radio buttons, one per item of ItemsSource. A tap raises CheckedChanged with
    /// the button as sender and its position; setting SelectedIndex checks that position (-1
    /// checks none).
    /// </summary>
    public class BindableRadioGroup : StackLayout
    {
        IEnumerable itemsSource;
        int selectedIndex = -1;

        public event EventHandler<int> CheckedChanged;

        public string FontFamily { get; set; }
        public double FontSize { get; set; }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                itemsSource = value;
                Children.Clear();
                int position = 0;
                foreach (var item in value ?? new object[0])
                {
                    var button = new CustomRadioButton(Convert.ToString(item)) { Id = position++, FontFamily = FontFamily };
                    if (FontSize > 0) button.FontSize = FontSize;
                    button.Clicked += (sender, e) => CheckedChanged?.Invoke(sender, ((CustomRadioButton)sender).Id);
                    Children.Add(button);
                }
                SelectedIndex = selectedIndex;
            }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                foreach (var button in Children.OfType<CustomRadioButton>())
                {
                    button.Checked = button.Id == value;
                }
            }
        }
    }

    /// <summary>
    /// One choice of a BindableRadioGroup; Id is its position in the group.
    /// </summary>
    public class CustomRadioButton : Button
    {
        readonly string caption;
        bool isChecked;

        public CustomRadioButton(string caption)
        {
            this.caption = caption;
            Checked = false;
        }

        public new int Id { get; set; }

        public bool Checked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                Text = (value ? "(\u2022) " : "( ) ") + caption;
            }
        }
    }
}
