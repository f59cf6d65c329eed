namespace Common.ViewModels
{
	/// <summary>
	/// How a searchable list orders its items (see ViewModelSearchable.Sort).
	/// </summary>
	public enum SortType
	{
		/// <summary>Items keep the order they were given in.</summary>
		None,
		Undefined,
		NoOrder,
		GivenOrder,
		PositionIndex,
		/// <summary>The given order, reversed.</summary>
		Revert,

		/// <summary>By the item's order text, alphabetically.</summary>
		Default,
		Name,
		Alphabetical,
		Ascending,
		/// <summary>By the item's order text, reverse alphabetically.</summary>
		Descending,
		/// <summary>By the item's order text, ordinal (case sensitive, no culture).</summary>
		Ordinal,
		/// <summary>By the item's order text, numbers in it compared by value ("2" before "10").</summary>
		NumberMarkup,
		Checklists,

		/// <summary>By the item's date, in the list's OrderDirection.</summary>
		Date,
		CreatedDate,
		EditedDate,
		Modified,
		TaskModified,
		ByLastModified,
		/// <summary>By the item's date, newest first.</summary>
		DateDescending,

		/// <summary>By deadline, earliest first, items without deadline last; ties newest modified first.</summary>
		TaskDeadline,
		ByDeadLine,
	}
}
