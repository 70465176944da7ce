// The tests derive GameBehaviours, whose V-methods are internal.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Quiz.Tests")]
