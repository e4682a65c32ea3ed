/*
 * Wraps an IConfigValue in small holder classes and defines an exception type that carries only a
 * message; ConfigValueReader reads the "id" string property of the wrapped value, and
 * OptionsValueReader reuses that reader unchanged.
 */
namespace Valrenia.POVX.Printers;

internal class ConfigValueReader
{
  protected readonly IConfigValue configValue;

  public ConfigValueReader(IConfigValue configValue)
  {
    this.configValue = configValue;
  }

  private string GetID()
  {
    return configValue.GetStringProperty("id");
  }
}

internal class OptionsValueReader(IConfigValue configValue) : ConfigValueReader(configValue);

public sealed class ConfigOptionsValue
{
  private readonly IConfigValue configValue;

  public ConfigOptionsValue(IConfigValue configValue)
  {
    this.configValue = configValue;
  }
}

public class ConfigException(string message) : Exception(message);
