namespace Melvanex.DataAccess.ServiceAgents.File
{
    /// <summary>
    /// An image file (asset picture, broker logo).
    /// </summary>
    public class ImageFile : FileBase
    {
        public string ImageData { get; set; }

        protected override string EncodedData => ImageData;
    }
}
