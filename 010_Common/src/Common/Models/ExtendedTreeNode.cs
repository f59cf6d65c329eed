using System;
using System.Collections.Generic;
using System.Linq;
using Common.Controls.Tree;
using Common.DependencyServices;
using Common.Extensions;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Models
{
    /// <summary>
    /// A tree node as the app's lists show it: icon, title, detail, a check mark when selected,
    /// an optional button on the right and the object it stands for (DataObject). A click on a
    /// selectable node toggles IsSelected before the root reports it; a click on a disabled node
    /// shows why it is disabled (DisabledMessageFunc).
    /// </summary>
    public class ExtendedTreeNode : TreeNode
    {
        public object ID { get; set; }

        public object DataObject { get; set; }

        string _Detail;
        public string Detail
        {
            get { return _Detail; }
            set { _Detail = value; OnPropertyChanged(); }
        }

        string _IconFileName;
        public string IconFileName
        {
            get { return _IconFileName; }
            set { _IconFileName = value; OnPropertyChanged(); }
        }

        byte[] _IconBytes;
        public byte[] IconBytes
        {
            get { return _IconBytes; }
            set { _IconBytes = value; OnPropertyChanged(); }
        }

        Color _TintColor = Color.Default;
        public Color TintColor
        {
            get { return _TintColor; }
            set { _TintColor = value; OnPropertyChanged(); }
        }

        public bool IsSelectable { get; set; }

        /// <summary>
        /// When set, selecting this node clears every other selection in the tree, and selecting
        /// another node clears this one.
        /// </summary>
        public bool AllowSingleSelectionOnly { get; set; }

        bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { _IsSelected = value; OnPropertyChanged(); }
        }

        AccessoryType _Accessory = AccessoryType.None;
        public AccessoryType Accessory
        {
            get { return _Accessory; }
            set { _Accessory = value; OnPropertyChanged(); }
        }

        string _RightButtonText;
        public string RightButtonText
        {
            get { return _RightButtonText; }
            set { _RightButtonText = value; OnPropertyChanged(); }
        }

        bool _IsRightButtonEnabled = true;
        public bool IsRightButtonEnabled
        {
            get { return _IsRightButtonEnabled; }
            set { _IsRightButtonEnabled = value; OnPropertyChanged(); }
        }

        bool _ShowSpinner;
        public bool ShowSpinner
        {
            get { return _ShowSpinner; }
            set { _ShowSpinner = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Hides the expander and the room it takes.
        /// </summary>
        public bool RemoveExpandButton { get; set; }

        /// <summary>
        /// Title and message shown when a disabled node is clicked; null shows nothing.
        /// </summary>
        public Func<TreeNode, (string title, string message)> DisabledMessageFunc { get; set; }

        /// <summary>
        /// The colour the searched text is marked with in the title.
        /// </summary>
        public Color SearchTextSpanColor { get; set; } = CalbedexColors.CalbedexDarkGreen;

        public override void OnClicked(object sender = null)
        {
            if (!IsEnabled)
            {
                if (DisabledMessageFunc != null)
                {
                    var (title, message) = DisabledMessageFunc(this);
                    AppUtils.DisplayAlert(title, string.IsNullOrEmpty(message) ? null : message);
                }
                return;
            }

            if (IsSelectable)
            {
                var select = !IsSelected;
                if (select)
                    ClearConflictingSelections();
                IsSelected = select;
            }

            base.OnClicked(sender);
        }

        void ClearConflictingSelections()
        {
            Root.ForEach(node =>
            {
                if (node == this || !(node is ExtendedTreeNode other) || !other.IsSelected)
                    return;
                if (AllowSingleSelectionOnly || other.AllowSingleSelectionOnly)
                    other.IsSelected = false;
            });
        }

        /// <summary>
        /// Runs the action on every extended node below this one, parents before children.
        /// </summary>
        public void ForEach(Action<ExtendedTreeNode> action)
        {
            base.ForEach(node =>
            {
                if (node is ExtendedTreeNode extendedNode)
                    action(extendedNode);
            });
        }

        protected override bool MatchesSearch(string searchString)
        {
            return base.MatchesSearch(searchString) || Detail?.IndexOf(searchString, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Where the current search text occurs in the title: each pair is start (Key) and end
        /// (Value, not included).
        /// </summary>
        public List<KeyValuePair<int, int>> GetSearchTextSpanRanges()
        {
            var ranges = new List<KeyValuePair<int, int>>();
            var search = CurrentSearchString;
            if (string.IsNullOrEmpty(search) || string.IsNullOrEmpty(Title))
                return ranges;
            int index = 0;
            while ((index = Title.IndexOf(search, index, StringComparison.CurrentCultureIgnoreCase)) >= 0)
            {
                ranges.Add(new KeyValuePair<int, int>(index, index + search.Length));
                index += search.Length;
            }
            return ranges;
        }
    }
}
