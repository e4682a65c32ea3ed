using Valrenia.POVX.Printers;

namespace Valrenia.POVX.Discovery
{
    /// <summary>
    /// <para>Шаблонный класс для представления готового результата обработки IDiscoveryResult.</para>
    /// <para>Обработчик может вернуть результат несколькими способами:</para>
    /// <list type="bullet">
    /// <item>Если принтер не обнаружен, он возвращает NoPrinterDetected.</item>
    /// <item>Если принтер обнаружен, наприме LanrotorPrinter, он возвращает PrinterDetected(• LanrotorPrinter)</item>
    /// <item>Если обработчику нужно выполнить ещё какой-то барьерный шаг, наприме ask Printer, он возвращает StepRequired( • IDiscoveryConsumer)</item>
    /// </list>
    /// </summary>
    /// <typeparam name="TDR">Тип общего результата</typeparam>
    public sealed class HandlerResult<TDR> where TDR : IDiscoveryResult
    {
        /// <summary>
        /// Принтер, в случае успешного обнаружения;
        /// делегат реализует обнаружение одного типа принтера, поэтому он задаёт конкретный тип Printer
        /// </summary>
        public readonly IPrinter Printer;
        /// <summary>
        /// Следующий шаг, если его нужно выполнить
        /// </summary>
        public readonly IDiscoveryConsumer<TDR> NextStep;

        /// <summary>
        /// The three factories give the only valid states: neither printer nor next step, a printer
        /// only, or a next step only.
        /// </summary>
        public static HandlerResult<TDR> NoPrinterDetected()
        {
            return new HandlerResult<TDR>(printer: null, nextStep: null);
        }
        public static HandlerResult<TDR> PrinterDetected(IPrinter printer)
        {
            return new HandlerResult<TDR>(printer: printer, nextStep: null);
        }
        public static HandlerResult<TDR> StepRequired(IDiscoveryConsumer<TDR> step)
        {
            return new HandlerResult<TDR>(printer: null, nextStep: step);
        }

        private HandlerResult(IPrinter printer, IDiscoveryConsumer<TDR> nextStep)
        {
            Printer = printer;
            NextStep = nextStep;
        }
    }

    /// <summary>
    /// Шаблонный класс для обернутного создания обработчиков IDiscoveryHandler
    /// </summary>
    /// <typeparam name="TDR">Тип общего результата</typeparam>
    public class DelegateHandler<TDR> : IDiscoveryHandler<TDR> where TDR : IDiscoveryResult
    {
        private readonly PrinterDetectionDelegate<TDR> detectionDelegate;

        public DelegateHandler(PrinterDetectionDelegate<TDR> detectionDelegate)
        {
            this.detectionDelegate = detectionDelegate;
        }

        public HandlerResult<TDR> Handle(TDR discoveryResult)
        {
            return detectionDelegate.Invoke(discoveryResult);
        }
    }
}
