// Stand-in for Crownwood DotNetMagic's MenuCommand (not served by NuGet): a menu entry
// with its text, its sub-entries and a Click event.
using System;
using System.Collections.Generic;

namespace Crownwood.DotNetMagic.Menus
{
    public class MenuCommand
    {
        public string Text;
        public readonly List<MenuCommand> MenuCommands = new List<MenuCommand>();
        public event EventHandler Click;

        public MenuCommand(string text)
        {
            Text = text;
        }

        public MenuCommand(string text, EventHandler clickHandler) : this(text)
        {
            Click += clickHandler;
        }

        public void PerformClick()
        {
            if (Click != null)
                Click(this, EventArgs.Empty);
        }
    }
}
