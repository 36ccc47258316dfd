/*
 * The value-change callback that ListenerRegistry keeps under an id: it is called with the name,
 * row, column and new value of what changed.
 */
namespace App.Dynamic.Listeners
{
	internal delegate void ValueChangedHandler(string name, int row, int col, object value);
}
