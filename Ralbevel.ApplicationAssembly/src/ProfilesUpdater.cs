/*
 * Declares an empty class with only a parameterless constructor; it holds no state and does no
 * work.
 */
using Ralbevel.ApplicationUtils;

namespace Ralbevel.ApplicationAssembly
{
    public class ProfilesUpdater
    {
        public ProfilesUpdater()
        {
        }
    }
}
