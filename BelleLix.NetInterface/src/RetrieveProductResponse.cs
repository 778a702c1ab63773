namespace BelleLix.WebInterface
{
    /// <summary>
    /// The product information JSON of /client/product/info/&lt;id&gt;/, read into a Product
    /// </summary>
    public class RetrieveProductResponse
    {
        /// <summary>
        /// The class path picking the HomeProduct class, e.g. /Product/WallFixture/Door
        /// </summary>
        public string ProductClass { get; set; }

        /// <summary>
        /// The model file url; its last segment is the file under /static/product/model/
        /// </summary>
        public string ProductUrl { get; set; }

        public string Name { get; set; }

        public string Model { get; set; }

        public string CategoryPath { get; set; }

        public string Brand { get; set; }

        public string Manufacturer { get; set; }

        public int UserId { get; set; }

        public decimal FjPrice { get; set; }

        public decimal RetailPrice { get; set; }

        public int StarRating { get; set; }

        public string Description { get; set; }

        public string LastUpdateTime { get; set; }
    }
}
