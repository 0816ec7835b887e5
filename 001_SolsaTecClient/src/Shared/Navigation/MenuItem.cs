/*
 * A plain data node for a menu entry; Items holds child entries, so menus nest as a tree.
 */
namespace SolsaTec.Client.Shared.Navigation
{
    public class MenuItem
    {
        public string Text { get; set; }

        public string IconClass { get; set; }

        public string Url { get; set; }

        public bool Disabled { get; set; }
        public List<MenuItem> Items { get; set; }
    }
}
