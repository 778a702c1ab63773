/*
 * Builds drag targets from a command string. A static table maps command names to WebDragTarget
 * subclasses. CreateWebDragTarget looks up the name that StringParser.GetCommandName returns and
 * builds that type by reflection through its constructor taking a World. The static constructor
 * fills the table once, before first use.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BelleLix.HomeModel;
using BelleLix.Utilities.Parsers;

namespace BelleLix.HomePresenter2D.Commands
{
    public class WebDragObjectFactory
    {
        // stringName -> class type
        private static Dictionary<string, Type> _webDragTargets;

        static WebDragObjectFactory()
        {
            _webDragTargets = new Dictionary<string, Type>();
            RegisterWebDragObject("RoomPoly", typeof(WebDragTargetRoom));
            RegisterWebDragObject("LoadDesign", typeof(WebDragTargetLoadDesign));
            RegisterWebDragObject("Product", typeof(WebDragTargetProduct));
        }

        private static void RegisterWebDragObject(string stringName, Type dragType)
        {
            // The indexer overwrites, so registering a name twice keeps the last type instead of
            // throwing as Add would.
            _webDragTargets[stringName] = dragType;
        }

        public static WebDragTarget CreateWebDragTarget(string commandString, World world)
        {
            string id = StringParser.GetCommandName(commandString);
            Type t = null;
            // Unknown or missing command names give null rather than throwing.
            if (id != null)
                _webDragTargets.TryGetValue(id, out t);
            if (t == null)
            {
                return null;
            }

            // info is null when the type has no constructor taking exactly a World. Calling Invoke
            // on it then throws inside the try, and that exception is caught like any thrown by
            // the constructor, so the result is null.
            ConstructorInfo info = t.GetConstructor(new Type[] { typeof(World) });
            try
            {
                return (WebDragTarget)info.Invoke(new object[] { world });
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
