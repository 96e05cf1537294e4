// Stand-in for the maker's CommonWrapper assembly. See README, "Stubs".
namespace CommonWrapper
{
}
