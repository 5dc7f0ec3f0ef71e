namespace Logic.Core
{
    // Looks up an estate type by its id (null when unknown); the JSON converters resolve saved ids through it.
    public interface IEstateTypeProvider
    {
        Data.Estate.EstateType GetEstateType(int id);
    }
}
