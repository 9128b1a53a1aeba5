using System.Collections.Generic;
using System.ComponentModel;

namespace Utilities
{
    public static class LiveCollectionViewUtils
    {
        /// <summary>
        /// Each name listed is added on every call, so calling twice with the same list adds
        /// duplicates to LiveFilteringProperties.
        /// </summary>
        public static void ActiveLiveFiltering(ICollectionView collectionView, IList<string> involvedProperties)
        {
            // check it's a view with Live Filtering support first
            var icView = collectionView as ICollectionViewLiveShaping;
            // Views without live-shaping support are left unchanged with no error.
            if (icView == null) return;
            // Enable live shaping for filtering. 
            if (icView.CanChangeLiveFiltering)
            {
                foreach (string propertyName in involvedProperties)
                    icView.LiveFilteringProperties.Add(propertyName);
                // Enable Live Filtering. 
                icView.IsLiveFiltering = true;
            }
        }

        /// <summary>
        /// Turns on live filtering without naming any properties, so only properties added
        /// elsewhere will trigger re-filtering.
        /// </summary>
        public static void ActiveLiveFiltering(ICollectionView collectionView)
        {
            // check it's a view with Live Filtering support first
            var icView = collectionView as ICollectionViewLiveShaping;
            if (icView == null) return;
            // Enable live shaping for filtering. 
            if (icView.CanChangeLiveFiltering)
            {
                // Enable Live Filtering. 
                icView.IsLiveFiltering = true;
            }
        }
    }
}
