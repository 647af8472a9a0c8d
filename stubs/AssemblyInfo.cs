// Lets the tests reach the stand-ins' internal test hooks.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("AO2.Tests")]
