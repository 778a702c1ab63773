using System;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// Holds an object being placed while it is over no host; what is left here when the placing
    /// ends is dropped.
    /// </summary>
    [Serializable]
    [HomeObjectContainer(HomeModelContainerType.TemporaryContainer)]
    public class TemporaryContainer : HomeObject
    {
        /// <summary>
        /// The object held; setting it drops whatever the container held before.
        /// </summary>
        public HomeObject Child
        {
            get { return Children.Count == 0 ? null : Children[0]; }
            set
            {
                Clear();
                if (value != null)
                {
                    AddChild(value);
                }
            }
        }

        public void Clear()
        {
            for (int i = Children.Count - 1; i >= 0; i--)
            {
                Children[i].Remove();
            }
        }

        private static Type[] _parentsAllowed = { typeof(World) };
    }
}
