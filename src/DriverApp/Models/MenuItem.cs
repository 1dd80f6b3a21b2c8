/*
 * An entry of a menu: its title, icon and the command run when it is chosen.
 */
using System.Windows.Input;

namespace DriverApp.Models
{
    public class MenuItem
    {
        public string Title { get; set; }
        public string Icon { get; set; }
        public ICommand Command { get; set; }
    }
}
