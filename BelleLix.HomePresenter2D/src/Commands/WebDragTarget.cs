/*
 * Two drag-target types for dropped web commands. The base type holds a World and has two empty
 * Execute overloads. The product subclass overrides only the one-argument Execute: it cuts the
 * argument out of the command string and parses it as an integer product ID. It then asks
 * HomeProductFactory for the product and shows a localized message when there is no product, no
 * Product, or no ProductModel.
 */
using System;
using System.Windows;
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.Presenters;
using System.Linq;
using BelleLix.HomePresenter2D.Tools;
using BelleLix.HomeModel.Aperture;
using System.Windows.Media.Media3D;
using BelleLix.MathEx;
using BelleLix.Utilities.Parsers;

namespace BelleLix.HomePresenter2D.Commands
{
    public class WebDragTarget
    {
        #region Init

        private World _world;

        public WebDragTarget(World world)
        {
            _world = world;
        }

        public World World
        {
            get { return _world; }
        }

        public virtual void Execute(string commandString, Point location)
        {
        }

        public virtual void Execute(string commandString)
        {
        }
        #endregion Init
    }

    /// <summary>
    /// Keeps the last product created, so HomeProduct can be read after Execute returns.
    /// </summary>
    public class WebDragTargetProduct : WebDragTarget
    {
        #region Init

        private HomeProduct _homeProduct;

        public WebDragTargetProduct(World world)
            : base(world)
        {
        }

        public HomeProduct HomeProduct
        {
            get { return _homeProduct; }
        }

        #endregion Init


        public override void Execute(string commandString)
        {
            // Parse runs first, so HandleString only ever sees the argument part of the command.
            string commandStr = Parse(commandString);

            HandleString(commandStr);
        }

        private void HandleString(string handleString)
        {
            try
            {
                // the "handle" string contains the ID of the product which we downnloaded from server end
                _homeProduct = HomeProductFactory.CreateProduct(Int32.Parse(handleString));
            }
            catch
            {

            }

            // this means not sucess, no model found
            if (_homeProduct == null || _homeProduct.Product == null ||
                    _homeProduct.Product.ProductModel == null)  
            {
                // FindResource throws if no resource with this key can be found from the
                // application.
                string caption = (string)Application.Current.FindResource(@"NeedToUploadModelException");

                MessageBox.Show(caption);
            }
        }

        private string Parse(string commandString)
        {
            // A null command name means there is no name to strip, so the whole string is used as
            // the ID.
            string commandName = StringParser.GetCommandName(commandString);

            if (commandName == null)
            {
                return commandString;
            }

            // Skips the name plus one character and drops the last character. For example, a
            // 7-character string with a 3-character name gives Substring(4, 2), the two characters
            // in between.
            return commandString.Substring(
                commandName.Length + 1, commandString.Length - commandName.Length - 2);
        }
    }
}
