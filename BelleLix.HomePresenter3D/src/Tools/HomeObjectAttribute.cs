using System;
using BelleLix.Utilities;

namespace BelleLix.HomePresenter3D.Tools
{
    /// <summary>
    /// Put on a 3D presenter class: when the class crawler meets it, the presenter is registered
    /// for the given HomeObject type in the 3D HomePresenterFactory.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class HomeObjectAttribute : Attribute, ICrawlerInitializerAttribute
    {
        private readonly Type _hoType;

        public HomeObjectAttribute(Type hoType)
        {
            _hoType = hoType;
        }

        public bool Initialize(Type type)
        {
            try
            {
                HomePresenterFactory.RegisterPresenter(_hoType, type);
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
