/*
 * Holds a single phrase text string for a person.
 */
namespace Data {

    public class PersonPhrase
    {
        public string phrase_text ;

    }
}
