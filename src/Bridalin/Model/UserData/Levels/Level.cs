/*
 * Holds one level's stored result: points, crowns, current bonus and tries. PackId is set only by
 * the constructor; Pack's LoadLevel and WriteLevel replace the other values.
 */
namespace Bridalin.Model.UserData.Levels
{
    public class Level
    {
        public Level(int pId, int pPackId, int pPoints, int pCrowns, int pCurBonus, int pNTry)
        {
            Id = pId;
            PackId = pPackId;
            Points = pPoints;
            Crowns = pCrowns;
            Cur_Bonus = pCurBonus;
            N_Try = pNTry;
        }

        public int Id { get; set; }
        public int PackId { get; private set; }
        public int Points { get; set; }
        public int Crowns { get; set; }
        public int Cur_Bonus { get; set; }
        public int N_Try { get; set; }
    }
}
