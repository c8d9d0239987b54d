namespace ZaldaDor.Framework.Resource
{
    // Type of a resource file: the "type" number of its entry in the resource list
    public enum enumResType
    {
    }
}
