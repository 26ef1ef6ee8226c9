/*
 * Declares the action a menu item runs when selected, given string arguments.
 */
namespace Hub.Common.Menu;

public interface IMenuItemModel {
    void OnSelect(string[] args);
}
