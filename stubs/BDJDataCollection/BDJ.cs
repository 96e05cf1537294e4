// Stand-in for the maker's BDJDataCollection assembly. See README, "Stubs".
namespace BDJDataCollection
{
    public enum SpecialFeatures { SF_THUMBNAIL, SF_LIST, SF_DETAIL, SF_READING }

    public class ImageItem { }

    public class ImageList { }

    public class Content { }

    public class BDJXmlParser { }
}
