/*
 * Code-behind for the resource dictionary; it only adds an empty constructor.
 */
using System.Windows;

public partial class ViewResourceDictionary : ResourceDictionary
{
    public ViewResourceDictionary()
    {
    }
}
