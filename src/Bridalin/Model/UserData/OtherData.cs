/*
 * Keeps extra per-user values: LevelsInRow is written to the model on every set, and
 * ShouldRemoveLife reports whether a positive level-start value is held.
 */
namespace Bridalin.Model.UserData
{
    public class OtherData
    {
        public OtherData() { }

        private long mLevelStarted;

        private int mLevelsInRow;

        public int LevelsInRow
        {
            get
            {
                return mLevelsInRow;
            }
            set
            {
                mLevelsInRow = value;
                Model.Instance.WriteOtherData(Model.OtherDataId.LevelsInRow, mLevelsInRow);
            }
        }

        public bool ShouldRemoveLife
        {
            get
            {
                return mLevelStarted > 0;
            }
        }
    }
}
