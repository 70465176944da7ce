/*
 * A notification, with no arguments, that a view action was performed.
 */
namespace Quiz.GameView
{
    public delegate void ActionPerformedHandler();
}
