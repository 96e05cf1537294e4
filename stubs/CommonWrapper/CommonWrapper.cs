// Stand-in for the maker's CommonWrapper assembly. See README, "Stubs".
// The hardware check run at start for users who are not guests. It is a licence check: this
// stand-in always answers that this is not the maker's PC, and nothing switches it off.
namespace CommonWrapper
{
    public class CSonyCheckWrapper
    {
        /// <summary>True only on the maker's own hardware; the stand-in never is.</summary>
        public bool Check()
        {
            return false;
        }
    }
}
