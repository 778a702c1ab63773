/*
 * Links a presenter class to the home-object type it draws, and AllowMultiple lets one class
 * register for several types. Initialize registers the pair with HomePresenterFactory and reports
 * any exception as false.
 */
using System;
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.Tools;
using BelleLix.Utilities;

namespace BelleLix.HomePresenter2D.Tools
{
    /// <summary>
    /// HomeObject的屬性義
    /// 在被加上此屬性的Class裡,會自動呼叫HomePresenterFactory
    /// 登記IPresenter與HomeObject的對應
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class HomeObjectAttribute : Attribute, ICrawlerInitializerAttribute
    {
        private readonly Type _hoType;

        public HomeObjectAttribute(Type hoType)
        {
            this._hoType = hoType;
        }

        /// <summary>
        /// type is the decorated presenter class.
        /// </summary>
        public bool Initialize(Type type)
        {
            try
            {
                HomePresenterFactory.RegisterPresenter(this._hoType, type);
            }
            catch
            {
                return false;
            }

            return true;
        }
    }

}
