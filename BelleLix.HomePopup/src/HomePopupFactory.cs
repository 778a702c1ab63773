/*
 * Chooses and builds the popup window for a home object, using a static map from home object type
 * to window type that RegisterPopup fills and CreatePopup reads.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using BelleLix.HomeModel;

namespace BelleLix.HomePopup
{
  public class HomePopupFactory
  {
    private static readonly Dictionary<Type, Type> _popupTypes = new Dictionary<Type, Type>();

    public static void RegisterPopup(Type hoType, Type popType)
    {
      // Uses indexer assignment, so registering the same home type again replaces its popup type.
      _popupTypes[hoType] = popType;
    }

    public static Window CreatePopup(object dataContext, HomeObject homeObject)
    {
      Type popupType = null;
      // Walks from the runtime type up through its base types and stops at the first registered
      // one, so a HomeDoor with no entry of its own gets its nearest registered ancestor's popup.
      for (Type homeObjectType = homeObject.GetType();
           homeObjectType != null && !_popupTypes.TryGetValue(homeObjectType, out popupType);
           homeObjectType = homeObjectType.BaseType)
      {
      }

      // The chain ended without a match.
      if (popupType == null)
        return null;

      // We have the constructor
      ConstructorInfo ctor = popupType.GetConstructor(new[] {typeof(object), typeof(HomeObject)});
      // The popup type needs a public (object, HomeObject) constructor, like the popups here.
      var window = (Window) ctor.Invoke(new object[] {dataContext, homeObject});
      return window;
    }
  }
}
