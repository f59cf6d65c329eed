/*
 * Displays a task summary as a set of labels generated from a LatestTaskFormEntry. The entry
 * creates the cell in GetCell. The cell rebuilds its labels once at construction and again on
 * every ValueChanged the entry raises, asking GetLatestTaskElements for each line's text, size and
 * color. Tapping the cell invokes the entry's Clicked action.
 */
using System;
using System.Collections.Generic;
using Common.Controls.Form;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Controls.Form
{
    public partial class LatestTaskCell : ViewCell
    {
        private LatestTaskFormEntry Entry;
        
        public LatestTaskCell(LatestTaskFormEntry entry)
        {
            Entry = entry;
            Entry.ValueChanged += Entry_ValueChanged;
            
            InitializeComponent();
            
            Tapped += LatestTaskCell_Tapped;
            // Runs after InitializeComponent, because UpdateValue fills MainContent, which exists
            // only once the XAML is loaded.
            UpdateValue();
        }

        /// <summary>
        /// The new string value is ignored. The labels are rebuilt from the entry's Label, Title,
        /// Responsible and Description properties.
        /// </summary>
        private void Entry_ValueChanged(object sender, string e)
        {
            UpdateValue();
        }

        private void LatestTaskCell_Tapped(object sender, EventArgs e)
        {
            Entry?.Clicked();
        }

        private void UpdateValue()
        {
            // With no entry the list is empty, so MainContent is cleared and left blank.
            var textLabels = Entry?.GetLatestTaskElements() ?? new List<LatestTaskFormEntry.TextLabel>();

            // Previous labels are cleared, so every ValueChanged shows one full set of labels.
            MainContent.Children.Clear();
            foreach (var label in textLabels)
            {
                MainContent.Children.Add(GetLabel(label.Text, label.FontSize, label.TextColor));
            }
        }

        private Label GetLabel(string s, NamedSize size, Color textColor)
        {
            return new Label()
            {
                Text = s,
                TextColor = textColor,
                FontSize = Device.GetNamedSize(size, typeof(Label)),
                LineBreakMode = LineBreakMode.TailTruncation
            };
        }
    }

    public class LatestTaskFormEntry : FormEntry<string>
    {
        public Action Clicked;
        
        public string Title { get; set; }
        public string Responsible { get; set; }
        public string Description { get; set; }

        public override Cell GetCell()
        {
            var latestTaskCell = new LatestTaskCell(this);
            SetAccessoryType(latestTaskCell);
            return latestTaskCell;
        }

        /// <summary>
        /// Lines come out in fixed order: Label (medium, black), then Title and Responsible (small,
        /// gray), then Description (micro, gray), and any null or empty text is skipped. For
        /// example, Label "Pour", Title null, Responsible "Crew B" and Description "" yield two
        /// lines: "Pour" and "Crew B".
        /// </summary>
        public List<TextLabel> GetLatestTaskElements()
        {
            var list = new List<TextLabel>();

            if (!string.IsNullOrEmpty(Label))
            {
                list.Add(new TextLabel()
                {
                    Text = Label, 
                    FontSize = NamedSize.Medium, 
                    TextColor = CalbedexColors.Black
                });
            }
            
            if (!string.IsNullOrEmpty(Title))
            {
                list.Add(new TextLabel()
                {
                    Text = Title, 
                    FontSize = NamedSize.Small, 
                    TextColor = CalbedexColors.Gray
                });
            }

            if (!string.IsNullOrEmpty(Responsible))
            {
                list.Add(new TextLabel()
                {
                    Text = Responsible, 
                    FontSize = NamedSize.Small, 
                    TextColor = CalbedexColors.Gray
                });
            }

            if (!string.IsNullOrEmpty(Description))
            {
                list.Add(new TextLabel()
                {
                    Text = Description, 
                    FontSize = NamedSize.Micro, 
                    TextColor = CalbedexColors.Gray
                });
            }

            return list;
        }

        /// <summary>
        /// Text plus the font size and color that LatestTaskCell applies to one label.
        /// </summary>
        public class TextLabel
        {
            public string Text { get; set; }
            public NamedSize FontSize { get; set; }
            public Color TextColor { get; set; }
        }
    }
}
