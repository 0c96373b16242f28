namespace RenviRen
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (ProjectGame game = new ProjectGame())
            {
                game.Run();
            }
        }
    }
}
