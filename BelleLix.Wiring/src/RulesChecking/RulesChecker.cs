using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Media3D;

using BelleLix.HomeModel;
using BelleLix.MathEx;
using System.Windows.Controls;
using BelleLix.Utilities;
using System.Runtime.Remoting.Messaging;

namespace BelleLix.Wiring.RulesChecking
{
    /// <summary>
    /// The base class of all RuleCheckers. This class provide basic method to 
    /// check wiringfixture. WiringFixture's builder can check a wiring fixture's position or status by inherit this class.
    /// </summary>
    /// <typeparam name="T">A specific customized wiringfixture.</typeparam>
    public class RulesChecker<T> where T : HomeObject
    {
        /// <summary>
        /// Runs every public method tagged with CheckMethod through reflection and stops at the
        /// first false. Each of these methods must take a single T and return bool, or the cast or
        /// the invoke fails.
        /// </summary>
        public bool Check(T hObject)
        {
            foreach ( MethodInfo m in GetType().GetMethods().Where(m => m.GetCustomAttributes(true).Where(attr => attr is CheckMethodAttribute).Count() > 0))
            {
                if (!(bool)m.Invoke(this, new object[] { hObject }))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
