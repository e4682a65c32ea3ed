namespace Valrenia.POVX.Printers
{
  /// The callback to get the job status
  public interface IPrinterCallback {
  
    /// A call to this method means that a job has started processing.
    void PrintStart();

    /**
      * A call to this method means that the job has been processed by a given percent.
      *
      * @param progress The processed percent of the job.
      */
    void PrintProgressUpdate(int progress);

    /**
      * A call to this method means that the job has finished.
      *
      * @param success The true - if this job has been completed successfully; the false - otherwise.
      * @param exception the exception thrown during job processing or null.
      */
    void PrintOver(bool success, System.Exception exception = null);

    /**
      * A call to this method means that the job has been cancelled by the user.
      */
    void PrintCanceled();
  }
}
