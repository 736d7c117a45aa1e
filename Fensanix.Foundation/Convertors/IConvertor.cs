namespace Fensanix.Foundation.Convertors
{
    /// <summary>
    /// Turns a stored text value into the value it stands for.
    /// </summary>
    public interface IConvertor
    {
        object ConvertStringToObject(string value);
    }
}
