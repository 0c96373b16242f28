namespace RenviRen
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (ProjectGame game = new ProjectGame())
            {
                // on the desktop the mouse is the touch screen
                Microsoft.Xna.Framework.Input.Touch.TouchPanel.EnableMouseTouchPoint = true;
                // mouse gestures let the tap and horizontal drag enabled in LoadContent work
                // without a touch screen
                Microsoft.Xna.Framework.Input.Touch.TouchPanel.EnableMouseGestures = true;
                game.Run();
            }
        }
    }
}
