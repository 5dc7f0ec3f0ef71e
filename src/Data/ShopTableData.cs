/*
 * Plain shop table rows. Equipment and decor rows carry a mesh prefab name, and interior rows
 * carry a level. Both keep price_type as raw text.
 */
namespace Data
{
    public class EquipDecorShopTableData
    {
        public int id;
        public string name;
        public int price;
        public string price_type;
        public string mesh_prefab;
    }

    public class InteriorShopTableData
    {
        public int id;
        public string name;
        public int price;
        public string price_type;
        public int level;
    }
}
