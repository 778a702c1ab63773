/*
 * Keeps a bill of materials in step with a World's object tree. The constructor and the World
 * setter walk the whole tree with an AdditionVisitor. Later CollectionChanged notifications,
 * arriving directly or through ReceiveWeakEvent, walk added subtrees with an AdditionVisitor and
 * removed subtrees with a RemovalVisitor. Product instances are counted per id in Product2CountMap
 * and mirrored as rows of ProductList. Two fixed rows hold rounded totals of pipe and non-pipe
 * wire-segment length. HomeProducts groups tracked instances so that a "Mesh" change on a material
 * can sum its area into its row again.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using BelleLix.HomeModel;
using BelleLix.Utilities;
using BelleLix.ViewModels;
using BelleLix.Wiring;

#endregion

namespace BelleLix
{
    public class BOM : IWeakEventListener
    {
        /// <summary>
        /// Live instance count per Product.ProductId. An entry exists only while its count is above
        /// zero, because RemoveProduct(int) deletes it on reaching zero.
        /// </summary>
        public Dictionary<int, int> Product2CountMap = new Dictionary<int, int>();
        /// <summary>
        /// Tracked instances grouped by HomeProduct.ProductId. RemoveHomeProduct only takes items
        /// out of a list, so a key stays even after its list is empty.
        /// </summary>
        public Dictionary<int, List<HomeProduct>> HomeProducts = new Dictionary<int, List<HomeProduct>>();
        public Dictionary<int, List<ProductViewModel>> ProductViewModels = new Dictionary<int, List<ProductViewModel>>();
        /// <summary>
        /// Every instance currently counted. AddProduct and RemoveProduct check this list first, so
        /// adding an instance twice does not count it twice, and removing one that was never
        /// counted does nothing.
        /// </summary>
        public List<HomeProduct> HomeProductList = new List<HomeProduct>(); 
        /// <summary>
        /// Unrounded running sums. Rounding happens only when a row's Count is set: two 0.4
        /// segments give 0.8, shown as 1, where rounding each segment would give 0.
        /// </summary>
        private double _lengthOfWiring;
        private double _lengthOfPlumbing;
        /// <summary>
        /// The two fixed rows. Both carry ProductId Int32.MaxValue.
        /// </summary>
        private ProductViewModel _wires;
        private ProductViewModel _pipes;
        /// <summary>
        /// Collection supplied by the caller. Rows are added, removed and edited in place.
        /// </summary>
        public readonly ObservableCollection<ProductViewModel> ProductList;
        private World _world;

        public BOM(World world, ObservableCollection<ProductViewModel> productList)
        {
            _world = world;
            // The listener is attached before the tree walk, alongside the rows being seeded.
            _world.CollectionChanged += World_CollectionChanged;
            ProductList = productList;

            _wires = new ProductViewModel() {ProductName = LocResources.MainWindow.ElectricBom, ProductId = Int32.MaxValue, Count = 0};
            ProductList.Add(_wires);
            _pipes = new ProductViewModel() { ProductName = LocResources.MainWindow.WiringBom, ProductId = Int32.MaxValue, Count = 0 };
            ProductList.Add(_pipes);

            // Counts what the world already holds, walking every object and its children. The
            // fixed rows exist first, so wire and pipe segments found here are summed into them.
            SearchForHomeProducts(world.Children, new AdditionVisitor(this));
        }
        public World World
        {
            // Moves the listener to the new world and unhooks PropertyChanged from every tracked
            // instance. It then resets all counts, lengths and rows, and rebuilds everything from
            // the new tree.
            set
            {
                _world.CollectionChanged -= World_CollectionChanged;
                _world = value;
                _world.CollectionChanged += World_CollectionChanged;
                foreach (var item in HomeProducts)
                {
                    foreach (var obj in item.Value)
                    {
                        obj.PropertyChanged -= HomeProduct_PropertyChanged;
                    }
                }
                Product2CountMap.Clear();
                HomeProducts.Clear();
      
                // Clearing also drops the fixed rows. The same objects are re-added below at zero,
                // so _wires and _pipes keep pointing at rows that are in the list.
                ProductList.Clear();
                HomeProductList.Clear();
                ProductViewModels.Clear();
                _lengthOfWiring = 0;
                _lengthOfPlumbing = 0;
                _wires.Count = 0;
                _pipes.Count = 0;
                ProductList.Add(_wires);
                ProductList.Add(_pipes);
                SearchForHomeProducts(value.Children, new AdditionVisitor(this));
            }
        }

        /// <summary>
        /// The first instance of an id creates a row with Count 1 and TotalPrice equal to FjPrice.
        /// Each later instance adds 1 and FjPrice to that row, so three instances at 20 give Count
        /// 3 and TotalPrice 60. Instances with no Product are skipped.
        /// </summary>
        public void AddProduct(HomeProduct hp)
        {

            if (hp.Product == null)
            {
                return;
            }
            if (HomeProductList.Contains(hp))
            {
                 return;
            }
            HomeProductList.Add(hp);
            // Also subscribes to the instance's PropertyChanged so that mesh changes are seen.
            AddHomeProduct(hp);

            int product_id = hp.Product.ProductId;
            if (Product2CountMap.ContainsKey(product_id))
            {
                Product2CountMap[product_id]++;

                foreach (var item in ProductList)
                {
                    if (item.ProductId == product_id)
                    {
                        item.Count++;
                        item.TotalPrice += hp.Product.FjPrice;
               
                        break;
                    }
                }
            }
            else
            {
                Product2CountMap.Add(product_id, 1);
                ProductList.Add(new ProductViewModel {ProductId = product_id, ProductName = hp.Product.Name, Count = 1,FJPrice = hp.Product.FjPrice,Model = hp.Product.Model,TotalPrice = hp.Product.FjPrice});
            }

            // A material whose area the 3D view measured before the BOM listened shows it now.
            UpdateMesh(hp);
        }

        /// <summary>
        /// Decrements the map count. When it reaches zero, the map entry and the first matching row
        /// are removed. Otherwise that row's Count drops by one, for example from 2 to 1.
        /// </summary>
        private void RemoveProduct(int productId)
        {
            if (!Product2CountMap.ContainsKey(productId))
            {
                return;
            }
            if (--Product2CountMap[productId] == 0)
            {
                Product2CountMap.Remove(productId);
                for (int i = 0; i < ProductList.Count; i++)
                {
                    if (ProductList[i].ProductId == productId)
                    {
                        ProductList.RemoveAt(i);
                        return;
                    }
                }
            }
            for (int i = 0; i < ProductList.Count; i++)
            {
                if (ProductList[i].ProductId == productId)
                {
                    ProductList[i].Count--;
                    return;
                }
            }
        }

        /// <summary>
        /// The price is subtracted before RemoveProduct(int) runs, because that call may delete the
        /// row when the last instance goes.
        /// </summary>
        public void RemoveProduct(HomeProduct hp)
        {
            if (!HomeProductList.Contains(hp))
            {
                return;
            }

            HomeProductList.Remove(hp);
            int product_id = hp.Product.ProductId;
            foreach (var item in ProductList)
            {
                if (item.ProductId == product_id)
                {
                    item.TotalPrice -= hp.Product.FjPrice;
                    break;
                }
            }
            RemoveProduct(product_id);

            // Detaches the PropertyChanged handler and drops the instance from its group.
            RemoveHomeProduct(hp);
        }

        /// <summary>
        /// Forwards notifications delivered by CollectionChangedEventManager and reports true
        /// whatever the manager type.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof (CollectionChangedEventManager))
            {
                World_CollectionChanged(sender, (NotifyCollectionChangedEventArgs) e);
            }

            return true;
        }

        public void World_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Added items are walked before removed ones. Each item's whole subtree is visited.
            if (e.NewItems != null)
            {
                SearchForHomeProducts(e.NewItems, new AdditionVisitor(this));
            }

            if (e.OldItems != null)
            {
                SearchForHomeProducts(e.OldItems, new RemovalVisitor(this));
            }
        }

        /// <summary>
        /// Pipe segments accumulate into plumbing and every other electric type into wiring. Count
        /// is the rounded running total, and Math.Round rounds halves to even: 2.5 m shows as 2.
        /// </summary>
        private void AddWire(WireSegment wireSegment)
        {
            if (wireSegment.Wire.ElectricType == ElectricType.Pipe)
            {
                _lengthOfPlumbing += wireSegment.Length;

                _pipes.Count = (int) Math.Round(_lengthOfPlumbing);

            }
            else
            {
                _lengthOfWiring += wireSegment.Length;

                _wires.Count = (int) Math.Round(_lengthOfWiring);

            }
        }

        /// <summary>
        /// Subtracts from the same running total that AddWire fed, so adding and then removing a
        /// segment restores the earlier total.
        /// </summary>
        private void RemoveWire(WireSegment wireSegment)
        {
            if (wireSegment.Wire.ElectricType == ElectricType.Pipe)
            {
                _lengthOfPlumbing -= wireSegment.Length;
 
                _pipes.Count = (int) Math.Round(_lengthOfPlumbing);
            }
            else
            {
                _lengthOfWiring -= wireSegment.Length;
 
                _wires.Count = (int) Math.Round(_lengthOfWiring);
            }
        }

        /// <summary>
        /// Walks depth-first in pre-order: each node is visited before its children. Every element
        /// must be a HomeObject, since a failed cast leaves go null before DoVisit is called.
        /// </summary>
        private void SearchForHomeProducts(ICollection list, IVisitor visitor)
        {
            foreach (var node in list)
            {
                var go = node as HomeObject;

                go.DoVisit(visitor);

                //continue search
                SearchForHomeProducts(go.Children, visitor);
            }
        }

        /// <summary>
        /// Routes visited products and wire segments to the BOM's adding methods.
        /// </summary>
        private class AdditionVisitor : IVisitor
        {
            private readonly BOM _bom;

            public AdditionVisitor(BOM bom)
            {
                _bom = bom;
            }

            public void Visit(HomeProduct hp)
            {
                _bom.AddProduct(hp);
            }

            public void Visit(WireSegment ws)
            {
                _bom.AddWire(ws);
            }
         

        }

        /// <summary>
        /// Routes visited products and wire segments to the BOM's removing methods.
        /// </summary>
        private class RemovalVisitor : IVisitor
        {
            private readonly BOM _bom;

            public RemovalVisitor(BOM bom)
            {
                _bom = bom;
            }


            public void Visit(HomeProduct hp)
            {
                _bom.RemoveProduct(hp);
            }

            public void Visit(WireSegment ws)
            {
                _bom.RemoveWire(ws);
            } 

        }

        /// <summary>
        /// Only "Mesh" changes are handled. If the sender is not a HomeProduct, null is passed on,
        /// and UpdateMesh ignores it because its type test fails.
        /// </summary>
        public void HomeProduct_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            HomeProduct homeProduct = null;
            if (sender is HomeProduct)
            {
                homeProduct = (HomeProduct)(sender);
            }


            switch (e.PropertyName)
            {
                case "Mesh":
                    UpdateMesh(homeProduct);
                    break;
   
            }
  
        }

        public void AddHomeProduct(HomeProduct homeProduct)
        {
            if (homeProduct == null)
            {
                return;
            }

            if (homeProduct.Product == null)
            {
                return;
            }

            // Subscribes to the instance and appends it to its id's group, creating the list on
            // that id's first instance.
            homeProduct.PropertyChanged += HomeProduct_PropertyChanged;

            List<HomeProduct> list;
            if (HomeProducts.ContainsKey(homeProduct.ProductId))
            {
                list = HomeProducts[homeProduct.ProductId];
                list.Add(homeProduct);
            }
            else
            {
                List<HomeProduct> complist = new List<HomeProduct>();
                complist.Add(homeProduct);
                HomeProducts.Add(homeProduct.ProductId,complist);
            }
        }

        /// <summary>
        /// Handle removal of objects from the BOM
        /// </summary>
        /// <param name="homeProduct"></param>
        public void RemoveHomeProduct(HomeProduct homeProduct)
        {
            if (homeProduct == null)
            {
                return;
            }

            if (homeProduct.Product == null)
            {
                return;
            }
            // The handler is detached only if the instance was actually in its group.
            if (HomeProducts.ContainsKey(homeProduct.ProductId))
            {
                List<HomeProduct> list = HomeProducts[homeProduct.ProductId];
                if (list.Contains(homeProduct))
                {
                    list.Remove(homeProduct);
                    homeProduct.PropertyChanged -= HomeProduct_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// update mesh to recalculate Wall area or Floor area
        /// </summary>
        /// <param name="homeProduct"></param>
        public void UpdateMesh(HomeProduct homeProduct)
        {
            // Sums MaterialArea over every instance in the group, so each member must be a
            // HomeMaterial. The first row with the same id gets the product name plus a suffix,
            // and its Count becomes the rounded area instead of an instance count. For example,
            // areas of 3.2 and 4.5 give 7.7, shown as 8.
            if (homeProduct is HomeMaterial)
            {
                double area = 0;

                if (HomeProducts.ContainsKey(homeProduct.ProductId))
                {
                    List<HomeProduct> list = HomeProducts[homeProduct.ProductId];
                    foreach (var item in list)
                    {
                        area += ((HomeMaterial)(item)).MaterialArea;
                    }
                }

                foreach (var item in ProductList)
                {
                    if (homeProduct.ProductId == item.ProductId)
                    {
                        item.ProductName = homeProduct.Product.Name + LocResources.MainWindow.SequenceMeter;
                        item.Count = (int)Math.Round(area);
                        break;
                    }
                }
            }
        }


    }
}
