using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers;
using Valrenia.POVX.Logs;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// A problem report to the support: the user's description, the last error and the last print
    /// job from the app's logs, and both logs in full, written to a file of the personal folder and
    /// sent by e-mail.
    /// </summary>
    public class ReportProblemViewModel : BaseViewModel
    {
        public const string ReportFileName = "problem_report.txt";

        private readonly IMvxNavigationService navigationService;
        private readonly AbsEmailSender emailSender;
        private string description;

        public ReportProblemViewModel(IMvxNavigationService navigationService, AbsEmailSender emailSender)
        {
            this.navigationService = navigationService;
            this.emailSender = emailSender;
            LastError = string.Join("\n", AppLogsManager.GetLastErrorInfo().Take(1));
            LastPrintJob = JobLines(AppLogsManager.GetLastPrinterJobInfo());
            SendCommand = new MvxAsyncCommand(Send);
            CancelCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public string Description
        {
            get => description;
            set => SetProperty(ref description, value);
        }

        /// <summary>
        /// The first line of the last error logged; empty when none was.
        /// </summary>
        public string LastError { get; }

        /// <summary>
        /// The lines of the last print job logged; empty when none was.
        /// </summary>
        public string LastPrintJob { get; }

        public IMvxCommand SendCommand { get; }

        public IMvxCommand CancelCommand { get; }

        /// <summary>
        /// The log goes on after the last print job, so only the lines carrying its tag ("&lt;id&gt;")
        /// are its own.
        /// </summary>
        public static string JobLines(string[] printerJobInfo)
        {
            var tag = printerJobInfo.Select(line => Regex.Match(line, "<[^>]+> PrinterJob:: ")).FirstOrDefault(m => m.Success);
            if (tag == null)
            {
                return string.Empty;
            }

            var id = tag.Value.Substring(0, tag.Value.IndexOf('>') + 1);
            return string.Join("\n", printerJobInfo.Where(line => line.Contains(id)).Select(line => line.Substring(line.IndexOf(id) + id.Length + 1)));
        }

        private async Task Send()
        {
            var texts = TextSource;
            var report = new StringBuilder()
                .AppendLine(texts.GetText("DescriptionHeader")).AppendLine(Description)
                .AppendLine().AppendLine(texts.GetText("LastErrorHeader")).AppendLine(string.Join("\n", AppLogsManager.GetLastErrorInfo()))
                .AppendLine().AppendLine(texts.GetText("LastPrintJobHeader")).AppendLine(LastPrintJob)
                .AppendLine().AppendLine("errors.log").AppendLine(AppLogsManager.GetLogFileData("POVX"))
                .AppendLine().AppendLine("debug.log").AppendLine(AppLogsManager.GetLogFileData("PJ"));
            File.WriteAllText(IOHelper.GetFilePath(ReportFileName, string.Empty), report.ToString());
            emailSender.SendByEmail(ReportFileName, texts.GetText("ReportName"));
            await navigationService.Close(this);
        }
    }
}
