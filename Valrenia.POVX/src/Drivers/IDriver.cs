using Valrenia.POVX.Discovery;

namespace Valrenia.POVX.Drivers
{
    /// <summary>
    /// <para>Интерфейс для общего механизма инициализации драйверов.</para>
    /// <para>Требуется конкретная реализация для каждого драйвера.</para>
    /// <para>Интерфейс используется только во время инициализации.</para>
    /// </summary>
    public interface IDriver
    {
        /// <summary>
        /// Драйвер метод, вызывается при инициализации
        /// </summary>
        /// <param name="callback">Ссылка на диспатчер</param>
        void InitHandlers(IDiscoveryManagerCallback callback);
    }
}
