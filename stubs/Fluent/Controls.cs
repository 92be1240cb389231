// Stand-in for the Fluent.Ribbon controls (the package targets newer WPF than is served here for this use):
// plain WPF buttons, toggle buttons, a drop-down button with a menu and a text box.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:fluent-ribbon", "Fluent")]

namespace Fluent
{
    public class Button : System.Windows.Controls.Button
    {
    }

    public class ToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
    }

    public class TextBox : System.Windows.Controls.TextBox
    {
    }

    /// <summary>
    /// A button that opens its items as a menu.
    /// </summary>
    [ContentProperty(nameof(Items))]
    public class DropDownButton : System.Windows.Controls.Button
    {
        private readonly ContextMenu _menu = new ContextMenu();

        public DropDownButton()
        {
            // The menu is no child of the button, so it takes the button's data context for its items' bindings.
            _menu.SetBinding(DataContextProperty, new System.Windows.Data.Binding(nameof(DataContext)) { Source = this });
        }

        public ItemCollection Items => _menu.Items;

        protected override void OnClick()
        {
            base.OnClick();
            _menu.PlacementTarget = this;
            _menu.IsOpen = true;
        }
    }
}
