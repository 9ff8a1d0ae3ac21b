/*
 * Offers a static success test for response statuses.
 */
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Provides helper methods for common types.
    /// </summary>
    public class CommonTypesUtil
    {
        /// <summary>
        /// Returns true if the specified ResponseStatus represents success or partial success
        /// </summary>
        /// <returns><c>true</c>, if is success was statused, <c>false</c> otherwise.</returns>
        /// <param name="status">Status.</param>
        public static bool StatusIsSuccess(ResponseStatus status)
        {
            // Relies on the enum's values: only statuses above zero count as success, so zero and
            // negative values are failures.
            return status > 0;
        }
    }
}
