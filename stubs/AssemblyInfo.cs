// Stand-in assembly settings: the tests may set what only the engine or the browser sets (the page URL).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Game.Tests")]
