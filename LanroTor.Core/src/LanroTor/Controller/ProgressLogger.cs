using LanroTor.POVX.Printers.Print;
using Valrenia.POVX.Logs;

namespace LanroTor.Controller
{
}
