// Stand-in for the maker's ExporterWrapper assembly. See README, "Stubs".
namespace ExporterWrapper
{
}
