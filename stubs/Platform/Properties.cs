// Platform stand-ins: the test project may set what only a test may change (Guide.IsTrialMode, a paying Play store).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("XtremeJoyride.Tests")]
