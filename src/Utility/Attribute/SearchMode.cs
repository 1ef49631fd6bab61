namespace Utility.Attribute
{
    /// <summary>
    /// Where GetComponentAttribute looks for a field's component.
    /// </summary>
    public enum SearchMode
    {
        Self,
        Parent,
        Children
    }
}
