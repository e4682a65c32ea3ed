using System;

namespace Valrenia.POVX.Printers.Status
{
    /// <summary>
    /// For device debugging purpose.
    /// </summary>
    public interface IDebugStatus
    {
        /// <summary>
        /// Sets the value that the next status update reports for a field, for debugging.
        /// </summary>
        void SetNextUpdateValue<T>(string id, T value);

        /// <summary>
        /// Sets a value function, that is used with each status update. First it's used after
        /// any status update, cyclic updates follows. The <see cref="Func{T1, T2, TResult}" /> is fed with
        /// the following parameters. (1) the statusId of that field, (2) the updated totoal duration
        /// from the first deferral, (3) the current deferral time, (4) and the overall update duration.
        /// </summary>
        /// <param name="id">The status id.</param>
        /// <param name="valueFunc">A value function for that field in case of updates.</param>
        /// <param name="notifiable">Makes the field always notifiable.</param>
        /// <returns>A IDebugStatusEditor instance.</returns>
        IDebugStatus SetTimeConditionalValue(string id, Func<int, int, IStatusValue> valueFunc, bool? notifiable);
    }
}
