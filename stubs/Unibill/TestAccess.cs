// Stand-in for Unibill: lets only the test assembly see internals, so that only test code can switch billing to paid (com.dummy.unity.DummyStore.paid).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Game.Tests")]
