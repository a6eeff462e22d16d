namespace Analytics
{
	/// <summary>
	/// The user genders reported to the analytics.
	/// </summary>
	public enum UserGenders
	{
		/// <summary>
		/// Male.
		/// </summary>
		Male,

		/// <summary>
		/// Female.
		/// </summary>
		Female,

		/// <summary>
		/// Other.
		/// </summary>
		Other
	}
}
