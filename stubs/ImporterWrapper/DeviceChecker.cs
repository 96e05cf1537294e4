// Stand-in for the maker's ImporterWrapper assembly: the AutoPlay device check. See README, "Stubs".
namespace ImporterWrapper
{
    public enum deviceType
    {
        Unknown, DCFStill, Disk, SecureDisk, CDDVD, DVD, DVDR, DVDRW, BDMovie, BDRWMovie, BDROM
    }

    public class CDeviceChecker
    {
    }
}
