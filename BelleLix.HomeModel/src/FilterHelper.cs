/*
 * Decides whether a candidate object may receive the object being dragged. With nothing dragged,
 * every candidate passes. A product whose model metadata says it is not a container is refused.
 * Otherwise the candidate's type must equal, or derive from, one of the dragged object's
 * ParentsAllowed types. For example, a dragged Carpet lists Floor and TemporaryContainer, so a
 * Floor subclass passes.
 */
using System;

namespace BelleLix.HomeModel
{
    public static class FilterHelper
    {
        public static bool HitTestFilter(HomeObject hoDragging, HomeObject hoCandidate)
        {
            if (hoDragging == null)
            {
                return true;
            }

            HomeProduct homeProduct = hoCandidate as HomeProduct;
            // A product without a model or metadata skips this refusal and goes on to the type
            // check.
            if (homeProduct != null
                && homeProduct.Product != null
                && homeProduct.Product.ProductModel != null
                && homeProduct.Product.ProductModel.Metadata != null
                && !homeProduct.Product.ProductModel.Metadata.IsContainer)
            {
                return false;
            }

            Type[] typesAllowed = hoDragging.ParentsAllowed;
            if (typesAllowed == null)
            {
                // A type with no _parentsAllowed list anywhere in its hierarchy can be placed
                // nowhere.
                return false;
            }

            Type typeOfCandidate = hoCandidate.GetType();

            foreach (Type tp in typesAllowed)
            {
                if (typeOfCandidate == tp)
                {
                    return true;
                }

                if (typeOfCandidate.IsSubclassOf(tp))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
