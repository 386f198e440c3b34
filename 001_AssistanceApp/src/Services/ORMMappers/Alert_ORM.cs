/*
 * Maps a row of the "Alerts" SQLite table to an object and builds display text from its raw
 * fields. Properties marked Ignore are not stored and are recomputed on each read. Setting isRead
 * raises PropertyChanged so bound views can refresh. Summary and TitleFormatted use StripHTML to
 * remove markup and then cut the text to a fixed length. The type and severity titles map codes to
 * localized phrases and fall back to the "other alert" phrase.
 */
using System;
using System.ComponentModel;
using SQLite.Net.Attributes;
using System.Text.RegularExpressions;
using AssistanceApp.Helpers;

namespace AssistanceApp.Services.ORMMappers
{
    [SQLite.Net.Attributes.TableAttribute("Alerts")]
    public class Alert_ORM : Base_ORM, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for isRead; writes that skip the property raise no change notification.
        /// </summary>
        private bool _isRead;
        public int CountryID { get; set; }

        [PrimaryKey]
        public int AlertID { get; set; }
        public string AlertType { get; set; }
        public bool IsSpecialAdvisory { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string LiveAt { get; set; }
        public long DateSort { get; set; }
        public string CountryName { get; set; }
        public int SeverityLevelId { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string nameOfProperty)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(nameOfProperty));
        }

        public bool isRead
        {
            get { return _isRead; }
            set
            {
                _isRead = value;
                // Raised on every set, even when the new value equals the old one.
                OnPropertyChanged("isRead");
            }
        }

        [Ignore]
        public string Summary
        {
            get
            {
                try
                {
                    // Takes the inner text of the first div only: the lazy pattern stops at the
                    // first quote followed by >, and Singleline lets the content span lines. A
                    // null Body throws here and the catch returns an empty string.
                    var match = Regex.Match(Body, "<div.*?\">(.*?)</div>", RegexOptions.Singleline);
                    if (match.Success)
                    {
                        var summary = StripHTML(match.Groups[1].Value);
                        // A 130-character summary becomes its first 100 characters plus "..." (103
                        // in all); exactly 100 characters are returned unchanged.
                        return summary.Length > 100 ? $"{summary.Substring(0, 100)}..." : summary;
                    }
                    return "";
                }
                catch (Exception)
                {
                    return "";
                }
            }
        }

        [Ignore]
        public string AlertTypeTitle
        {
            get
            {
                try
                {
                    // Reading this property overwrites the stored AlertType with "A" whenever
                    // IsSpecialAdvisory is set, so the object keeps that value afterwards.
                    if (IsSpecialAdvisory)
                        AlertType = "A";


                    switch (AlertType)
                    {
                        case "M":
                            return Phrases.Phrase_MedicalAlert;
                        case "S":
                            return Phrases.Phrase_TravelSecurityAlert;
                        case "A":
                            return Phrases.Phrase_SpecialAdvisory;
                        default:
                            return Phrases.Phrase_OtherAlert;
                    }
                }
                catch (Exception)
                {
                    return Phrases.Phrase_OtherAlert;
                }
            }
        }

        [Ignore]
        public string SeverityLevelTitle
        {
            get
            {
                try
                {
                    // Ids 1 and 4 both give Notice, and 3 shares the special advisory phrase; any
                    // id outside 1 to 8 reaches default.
                    switch (SeverityLevelId)
                    {
                        case 1:
                            return Phrases.Phrase_Notice;
                        case 2:
                            return Phrases.Phrase_Advisory;
                        case 3:
                            return Phrases.Phrase_SpecialAdvisory;
                        case 4:
                            return Phrases.Phrase_Notice;
                        case 5:
                            return Phrases.Phrase_Warning;
                        case 6:
                            return Phrases.Phrase_Standby;
                        case 7:
                            return Phrases.Phrase_Evacuate_Non_Essential_Staff;
                        case 8:
                            return Phrases.Phrase_Evacuate_Full_Evacuation;
                        default:
                            return Phrases.Phrase_OtherAlert;
                    }
                }
                catch (Exception)
                {
                    return Phrases.Phrase_OtherAlert;
                }
            }
        }

        [Ignore]
        public string TitleFormatted
        {
            get
            {
                // There is no try here, so a null Title throws to the caller.
                var titleStripped = StripHTML(this.Title);
                // An 80-character title becomes its first 75 characters plus "...".
                if (titleStripped.Length > 75)
                    return $"{titleStripped.Substring(0, 75)}...";

                return titleStripped;
            }
        }

        [Ignore]
        public string DateFormatted
        {
            get
            {
                // A null LiveAt gives DateTime.MinValue; text that cannot be parsed under the
                // current culture throws.
                return Convert.ToDateTime(LiveAt).ToString("dddd, dd MMMM yyyy, HH:mm");
            }
        }

        [Ignore]
        public string Severity
        {
            get
            {
                try
                {
                    // Returns an empty string in every case.
                    return "";
                }
                catch (Exception)
                {
                    return "";
                }
            }
        }

        [Ignore]
        public string NewsDateFormatted
        {
            get
            {
                // Five M's print the full month name, the same as four.
                return Convert.ToDateTime(LiveAt).ToString("dd MMMMM, yyyy");
            }
        }

        string StripHTML(string source)
        {
            // &nbsp; is turned into a space before tags are removed, so the words on each side
            // stay apart. For example, "<p>Hi&nbsp;&nbsp;there</p>" becomes "Hi  there", and the
            // last step collapses the double space to "Hi there".
            source = Regex.Replace(source, "&nbsp;", " ").Trim();
            // Everything from a < to the next > is removed, so a stray < also deletes the text
            // after it up to the next >.
            source = Regex.Replace(source, "<[^>]+>|&nbsp;", "").Trim();
            // Any run of two or more whitespace characters, newlines included, becomes a single
            // space.
            source = Regex.Replace(source, @"\s{2,}", " ");
            return source;
        }
    }
}
