/*
 * Declares the contract for a debug status source that is keyed by string ids, plus the callback
 * delegates it uses. Callers can request, cancel or flag updates per id, install per-id, raw and
 * publish handlers, or push values directly or as functions of two integers.
 */
using System;
using System.Collections.Generic;
using Valrenia.POVX.Printers.Status;

namespace Valrenia.POVX.TestDriver.Printers.Status {
  public interface IPov2DebugStatus {
    void SetMaterial(int num);
  }

  public interface IStatusUpdateHandler {

    bool OnRequestedUpdate(string id);

    bool OnCancelUpdate(string id);

    bool OnSetNotify(string id, bool notify);

    void StopUpdates();

    void SetKnownIds(ICollection<string> keys);

    void SetValueUpdatedHandler<T>(string id, ValueUpdatedHandler<T> handler, bool? notifiable = null);

    void SetPublishChangesHandler(PublishChangesHandler handler);

    void SetRawUpdateHandler(RawUpdateHandler handler);

    void SetRawUpdateValue<T>(string id, T value);

    /// <summary>
    /// The function receives two ints and returns a status value; a null notifiable leaves
    /// notification unspecified.
    /// </summary>
    void SetTimeConditionalValue(string id, Func<int, int, IStatusValue> valueFunc, bool? notifiable);
  }

  /// <summary>
  /// Raw handlers get every id with its untyped value and a long timestamp.
  /// </summary>
  public delegate void RawUpdateHandler(string id, IStatusValue value, long updateTime);

  public delegate void ValueUpdatedHandler<T>(T value, long updateTime);

  public delegate void PublishChangesHandler();

  /// <summary>
  /// The argument is a signed change in task count rather than a total.
  /// </summary>
  public delegate void UpdateTasksHandler(int tasksCountChange);
}
