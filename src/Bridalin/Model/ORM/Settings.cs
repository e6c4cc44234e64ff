/*
 * One user setting as posted by Model.WriteSettings; the Setting enum's integer value, 0 through
 * 3, is sent as settings_id.
 */
using Bridalin.Model;
using Bridalin.Model.UserData.Levels;
using Bridalin.Model.UserData.Items;
using System.Xml.Serialization;

namespace Bridalin.Model.ORM
{
    public class Settings
	{
		public Settings ()
		{
		}

		public Setting Id { get; set; }
		public bool Active { get; set; }

		public enum Setting
		{
			Music = 0,
			Sound = 1,
			Vibro = 2,
			Shoot = 3
		}
    }
}
