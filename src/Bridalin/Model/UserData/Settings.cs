/*
 * User preferences with sound, music and shooting on and vibration off by default; Write stores
 * the current values through the model.
 */
namespace Bridalin.Model.UserData
{
    public class Settings
    {
        internal Settings()
        {
            Sound = true;
            Music = true;
            Vibro = false;
            Shoot = true;
        }

        public bool Sound { get; set; }
        public bool Music { get; set; }
        public bool Vibro { get; set; }
        public bool Shoot { get; set; }

        public void Write()
        {
            Model.Instance.WriteSettings(this);
        }
    }
}
