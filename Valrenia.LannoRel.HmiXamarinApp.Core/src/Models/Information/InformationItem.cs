using System;
using System.Threading.Tasks;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Information
{
    /// <summary>
    /// An entry of the information list: what it tells at a glance, and what opens when it is
    /// tapped.
    /// </summary>
    public class InformationItem
    {
        public InformationItem(string title, string value, Func<Task> open)
        {
            Title = title;
            Value = value;
            Open = open;
        }

        public string Title { get; }

        public string Value { get; }

        public Func<Task> Open { get; }
    }
}
