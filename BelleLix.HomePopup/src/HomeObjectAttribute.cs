/*
 * Ties a popup window class to the home object type it edits: Initialize registers that pair with
 * HomePopupFactory, returning false instead of throwing when registration fails.
 */
using System;
using BelleLix.Utilities;

namespace BelleLix.HomePopup
{
    [AttributeUsage(AttributeTargets.Class)]
    public class HomeObjectAttribute : Attribute, ICrawlerInitializerAttribute
    {
        private readonly Type _hoType;
        public HomeObjectAttribute(Type hoType)
        {
            _hoType = hoType;
        }
        #region ICrawlerInitializerAttribute Members
        public bool Initialize(Type type)
        {
            try
            {
                HomePopupFactory.RegisterPopup(_hoType, type);
            }
            catch
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
