namespace NORVOLOR.Mustang.Common
{
    /// <summary>
    /// A typed <see cref="System.ICloneable"/>.
    /// </summary>
    public interface ICloneable<out T> : System.ICloneable
    {
        new T Clone();
    }
}
