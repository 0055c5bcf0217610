// Stand-in for the host framework: keyboard contexts name the key binding sets that apply to an
// instrument; a context falls back to its parent's bindings.
namespace torneTec.Common.Keyboard
{
    public interface IKeyboardContext
    {
        string Name { get; }

        IKeyboardContext Parent { get; }
    }

    public class KeyboardContextImpl : IKeyboardContext
    {
        public KeyboardContextImpl(string name, IKeyboardContext parent)
        {
            this.Name = name;
            this.Parent = parent;
        }

        public string Name { get; }

        public IKeyboardContext Parent { get; }

        public override string ToString()
        {
            return this.Parent == null ? this.Name : this.Parent + "/" + this.Name;
        }
    }
}
