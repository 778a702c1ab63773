/*
 * Maps home-object types to presenter types and builds presenters by reflection. Registering a
 * type again replaces its earlier mapping. CreatePresenter starts at the object's runtime type and
 * walks up through its base types to the first registered one. A subclass without its own
 * registration therefore gets its nearest ancestor's presenter.
 */
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.Presenters;
using BelleLix.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;

namespace BelleLix.HomePresenter2D.Tools
{
    public static class HomePresenterFactory
    {
        private static Dictionary<Type, Type> _ho2presenter = new Dictionary<Type, Type>();

        public static HomeViewport HomeViewport { get; set; }
        
        public static void RegisterPresenter(Type hoType, Type hopType)
        {
            _ho2presenter[hoType] = hopType;
        }

        public static HomeObjectPresenter CreatePresenter(HomeObject homeObject, HomeViewport hv)
        {
            Type hopType;
            Type t = homeObject.GetType();
            for(; ; )
            {
                // An exact registration for a derived type wins over one for any of its base
                // types.
                if(_ho2presenter.TryGetValue(t, out hopType))
                {
                    break;
                }
                t = t.BaseType;
            }
            // The presenter type must have a constructor taking (HomeObject, HomeViewport);
            // without one ci is null and the Invoke below fails. A failure is logged and yields
            // null.
            var ci = hopType.GetConstructor(new[] { typeof(HomeObject), typeof(HomeViewport) });
            try
            {
                HomeObjectPresenter hopInstance = (HomeObjectPresenter)ci.Invoke(new object[] { homeObject, hv });
                // Initialize runs only after construction succeeds. An exception from Initialize
                // is also caught below, logged, and yields null.
                hopInstance.Initialize();
                return hopInstance;
            }
            catch(System.Exception ex)
            {
                Log.Error("No 2D presenter {0} for {1}: {2}", hopType, homeObject.GetType(), ex);
                return null;
            }
        }
    }
}
