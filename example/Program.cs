namespace Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.BuilderConnector.Example
{
    using System;

    /// <summary>
    /// Opens a graphic file in the Graphic Builder, shows it, saves it under another name,
    /// exports it, prints the builder's messages and closes the builder.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: Example.exe <graphic file> <save as .sva file> <export .xaml file>");
                return 1;
            }

            IGraphicBuilder builder = GraphicBuilderFactory.CreateGraphicBuilder();
            builder.SetProject("Project");
            builder.SetStation("Station");
            builder.SetUser("User");

            builder.OpenGraphicFile(args[0]);
            builder.ShowBuilder();
            builder.SaveGraphicFileAs(args[1]);
            builder.Export(args[2]);
            Console.WriteLine(builder.GetWindowMessageText());
            builder.CloseBuilder();
            return 0;
        }
    }
}
