/*
 * Holds a user item's id, count and timer start; Id is fixed after construction, and a Time of 0
 * means no timer runs.
 */
namespace Bridalin.Model.UserData.Items
{
    public class Item
    {
        public Item(int pId, int pCount, long pTime = 0)
        {
            Id = pId;
            Count = pCount;
            Time = pTime;
        }

        public int Id
        {
            get;
            private set;
        }

        public int Count
        {
            get;
            set;
        }

        public long Time
        {
            get;
            set;
        }
    }
}
