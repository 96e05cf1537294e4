// Stand-in for the maker's UICommon assembly. See README, "Stubs".
namespace OnimushaUICommon
{
}
