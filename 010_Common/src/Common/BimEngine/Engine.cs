using System;
using System.Collections.Generic;

namespace Common.BimEngine
{
    /// <summary>
    /// What the 3D viewer shows of the loaded model: which elements are visible (null: all),
    /// hidden (peeled away) and marked (selected). The platform renderer draws from it; every
    /// change raises Changed.
    /// </summary>
    public class Engine
    {
        HashSet<int> _visibleIDs;
        int _markedID;

        public event EventHandler Changed;

        public Loader.LoadedModelData Scene { get; private set; }

        public HashSet<int> HiddenIDs { get; } = new HashSet<int>();

        public HashSet<int> VisibleIDs
        {
            get => _visibleIDs;
            set
            {
                _visibleIDs = value;
                OnChanged();
            }
        }

        public int MarkedID
        {
            get => _markedID;
            set
            {
                _markedID = value;
                OnChanged();
            }
        }

        public void SetScene(Loader.LoadedModelData scene)
        {
            Scene = scene;
            HiddenIDs.Clear();
            _visibleIDs = null;
            _markedID = 0;
            OnChanged();
        }

        public void Hide(int elementID)
        {
            if (HiddenIDs.Add(elementID))
            {
                OnChanged();
            }
        }

        /// <summary>
        /// Whether the renderer should draw the element.
        /// </summary>
        public bool IsShown(int elementID)
        {
            return !HiddenIDs.Contains(elementID) && (_visibleIDs == null || _visibleIDs.Contains(elementID));
        }

        void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
