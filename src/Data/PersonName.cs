/*
 * Name table row. The CSV column headers map to the name and to separate male and female flags,
 * while id has no column attribute.
 */
namespace Data
{
    public class PersonName
    {
        public int id;

        [FileSystem.CSVName("Name")]
        public string name;

        [FileSystem.CSVName("Male")]
        public bool male;

        [FileSystem.CSVName("Female")]
        public bool female;
    }
}
