using System.Runtime.CompilerServices;

// The tests reach the app's internal caches and view models (ProjectCache, UserCache,
// ComposeDailyLogViewModel, ...) as the pages do.
[assembly: InternalsVisibleTo("Field.Tests")]
