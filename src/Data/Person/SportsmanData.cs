/*
 * Plain record of a localized name key and coin and buck amounts.
 */
namespace Data.Person {
    public class SportsmanData {

        public string locNameId;

        public int coins;
        public int bucks;
    }
}
