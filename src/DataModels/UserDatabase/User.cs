/*
 * Maps the USER table and tracks which user is current through UserSetting.CurrentUserId.
 */
using System.Linq;
using SQLite;

namespace GroundSchool.Core.DataModels.UserDatabase
{
	[Table("USER")]
	public class User
	{
		/// <summary>
		/// These match the row that user migration 5 seeds, with ID 0 and email DEFAULT_USER.
		/// </summary>
		public static readonly string DefaultName = "DEFAULT_USER";
		public static readonly int DefaultId = 0;

		public string FullName
		{
			get
			{
				return FirstName + " " + LastName;
			}
		}

		public static User Current
		{
			get
			{
				// Loads every user and filters in memory. It returns null when no row has the
				// current id.
				return DSDatabase.Context["USER"].List<User>().FirstOrDefault(u => u.Id == UserSetting.CurrentUserId);
			}
		}

		[PrimaryKey, AutoIncrement, Column("ID")]
		public long? Id { get; set; }

		[Column("EMAIL")]
		public string Email { get; set; }

		[Column("FIRSTNAME")]
		public string FirstName { get; set; }

		[Column("LASTNAME")]
		public string LastName { get; set; }

		/// <summary>
		/// Finds an existing user by exact email or saves this one, then makes the resulting id the
		/// current user.
		/// </summary>
		public void Connect()
		{
			var user = DSDatabase.Context["USER"].List<User>().FirstOrDefault(u => u.Email == Email);
			if (user == null)
			{
				DSDatabase.Context["USER"].Save(this);
			}
			else
			{
				Id = user.Id;
			}

			UserSetting.CurrentUserId = Id.Value;
		}
	}
}
