namespace SharpConfig
{
	/// <summary>
	/// Represents a configuration comment.
	/// </summary>
	public struct Comment
	{
		/// <summary>
		/// Gets or sets the value of this comment.
		/// </summary>
		public string Value;

		/// <summary>
		/// Gets or sets the comment symbol character.
		/// </summary>
		public char Symbol;

		/// <summary>
		/// Initializes a new instance of the <see cref="Comment"/> struct.
		/// </summary>
		/// <param name="value">The comment's message.</param>
		public Comment(string value)
		{
			Value = value;
			Symbol = Configuration.ValidCommentChars[0];
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Comment"/> struct.
		/// </summary>
		/// <param name="value">The comment's message.</param>
		/// <param name="symbol">The comment symbol.</param>
		public Comment(string value, char symbol)
		{
			Value = value;
			Symbol = symbol;
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents
		/// the current <see cref="Comment"/>.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return string.Format("{0} {1}", Symbol, Value ?? string.Empty);
		}
	}
}
