/*
 * Holds the rows of a control plan list for data binding. ControlPlanGroup is an observable
 * collection of ControlPlanItem with a name and subtitle, so a grouped list can show a header per
 * group. Each item raises PropertyChanged from its display setters, so bound views refresh when
 * the percentage text, donut segments or flags change. Name, Data and DisabledMessageFunc change
 * without any notification.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Common.Annotations;
using Field.Service;

namespace Field.Controls
{
    public class ControlPlanGroup : ObservableCollection<ControlPlanItem>
    {
        public string Name { get; set; }
        public string Subtitle { get; set; }

        /// <summary>
        /// Copies the given items into the collection; later additions or removals raise
        /// collection-changed notifications.
        /// </summary>
        public ControlPlanGroup(IEnumerable<ControlPlanItem> controlPlanItems) : base(controlPlanItems)
        {
        }
    }

    public class ControlPlanItem : INotifyPropertyChanged
    {
        public string Name { get; set; }

        /// <summary>
        /// Yields a nullable header and message pair; as a plain field it raises no change
        /// notification when it is replaced.
        /// </summary>
        public Func<(string header, string message)?> DisabledMessageFunc;

        private string _PercentageText;
        public string PercentageText
        {
            get { return _PercentageText; }
            set { _PercentageText = value; OnPropertyChanged(nameof(PercentageText)); }
        }

        private List<APP_ExtentDonutSegment> _DonutSegments;
        public List<APP_ExtentDonutSegment> DonutSegments
        {
            get { return _DonutSegments; }
            set { _DonutSegments = value; OnPropertyChanged(nameof(DonutSegments)); }
        }

        private bool _ShowDonut;
        public bool ShowDonut
        {
            get { return _ShowDonut; }
            set { _ShowDonut = value; OnPropertyChanged(nameof(ShowDonut)); }
        }

        private bool _Checked;
        public bool Checked
        {
            get { return _Checked; }
            set { _Checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        private bool _Navigate;
        public bool Navigate
        {
            get { return _Navigate; }
            set { _Navigate = value; OnPropertyChanged(nameof(Navigate)); }
        }

        /// <summary>
        /// Items start enabled, so only the disabled state has to be set explicitly.
        /// </summary>
        private bool _IsEnabled = true;
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { _IsEnabled = value; OnPropertyChanged(nameof(IsEnabled)); }
        }

        public object Data { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
