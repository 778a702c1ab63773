/*
 * Main panel fixture, allowed only once per concrete type in a world. When its Parent changes, it
 * scans the world. If it finds another object of exactly the same type, it removes itself and
 * throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BelleLix.HomeModel;
using System.Windows.Media.Media3D;

namespace BelleLix.Wiring
{
    [Serializable]
    [ProductClassPath("/Product/WiringFixture/MainPanel")]
    public class MainPanel : WiringFixture
    {
        public MainPanel(int productId) : base(productId) { }

        protected override void HomeObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Parent")
            {
                try
                {
                    foreach (IHomeObject obj in this.World)
                    {
                        // The match is on exact type, so a WaterMeter and a MainPanel do not
                        // clash. The obj != this test skips the panel itself.
                        if (obj.GetType() == this.GetType() && obj != this)
                        {
                            // It removes itself before throwing, so the newly placed duplicate
                            // leaves the world and the first panel stays.
                            this.Remove();
                            string error = LocResources.WiringResource.DuplicateMainPanelException;
                            throw new DuplicateMainPanelException(error);
                        }
                    }
                }
                catch (DuplicateMainPanelException)
                {
                    throw;
                }
                catch
                {
                    ;
                }

            }
        }

        /// <summary>
        /// Private, so code outside this class can catch it only as Exception.
        /// </summary>
        private class DuplicateMainPanelException : Exception
        {
            public DuplicateMainPanelException(string message)
                : base(message)
            { }
        }
    }
}
