/*
 * An empty data holder with no fields and no behavior.
 */
namespace Data
{
    public class JuiceBarPersistentData
    {
        public JuiceBarPersistentData() { }
    }
}
