/*
 * Maps home-model types to presenter types and builds a presenter for a model object by
 * reflection.
 */
using System;
using System.Collections.Generic;
using BelleLix.HomeModel;
using BelleLix.HomePresenter3D.Presenters;
using BelleLix.Utilities;
using System.Windows.Media.Media3D;

namespace BelleLix.HomePresenter3D.Tools
{
	public static class HomePresenterFactory
	{
		static HomePresenterFactory()
		{
			_ho2presenter = new Dictionary<Type, Type>();
		}

		public static void RegisterPresenter(Type hoType, Type hopType)
		{
			// Registering a type again replaces its presenter.
			_ho2presenter[hoType] = hopType;
		}

		public static HomeObjectPresenter CreatePresenter(HomeObject homeObject)
		{
			Type presenterType;

			// Walks up the base types until one is registered, so a subclass uses the presenter of
			// its nearest registered ancestor; if none is registered, t reaches null and
			// TryGetValue throws ArgumentNullException.
			for (Type t = homeObject.GetType(); !_ho2presenter.TryGetValue(t, out presenterType); t = t.BaseType) ;

			var constructor = presenterType.GetConstructor(new Type[] { typeof(HomeObject) });

			try
			{
				var res = (HomeObjectPresenter)constructor.Invoke(new object[] { homeObject }); 

				res.Initialize();
				
				return res;
			}
			catch (Exception ex)
			{
				Log.Error("No 3D presenter {0} for {1}: {2}", presenterType, homeObject.GetType(), ex);
			}
			// The presenter needs a HomeObject constructor; failures there or in Initialize are
			// logged and yield null.
			return null;
		}

		private static Dictionary<Type, Type> _ho2presenter;
	}

}
