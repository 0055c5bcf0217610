// Stand-in for the host framework: base of the UI Automation fragment providers. Each provider
// overrides what it knows (name, bounds, navigation); the UI Automation members are answered from those.
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;

namespace Behaviors
{
    public abstract class BaseProvider : IRawElementProviderFragment
    {
        public virtual string Name => string.Empty;

        public virtual string AutomationId => Name;

        public virtual string ClassName => GetType().Name;

        public virtual int ControlTypePropertyId => ControlType.Custom.Id;

        public virtual Rect BoundingRectangle => Rect.Empty;

        public ProviderOptions ProviderOptions => ProviderOptions.ServerSideProvider;

        public virtual IRawElementProviderSimple HostRawElementProvider => null;

        /// <summary>
        /// The nearest fragment root among this provider and its ancestors.
        /// </summary>
        public virtual IRawElementProviderFragmentRoot FragmentRoot
        {
            get
            {
                IRawElementProviderFragment node = this;
                while (node != null)
                {
                    if (node is IRawElementProviderFragmentRoot root)
                    {
                        return root;
                    }

                    node = node.Navigate(NavigateDirection.Parent);
                }

                return null;
            }
        }

        public virtual IRawElementProviderFragment GetParent()
        {
            return null;
        }

        public virtual IRawElementProviderFragment GetNextSibling()
        {
            return null;
        }

        public virtual IRawElementProviderFragment GetPreviousSibling()
        {
            return null;
        }

        public virtual IRawElementProviderFragment GetFirstChild()
        {
            return null;
        }

        public virtual IRawElementProviderFragment GetLastChild()
        {
            return null;
        }

        public virtual int[] GetRuntimeId()
        {
            return new[] { AutomationInteropProvider.AppendRuntimeId, GetHashCode() };
        }

        public virtual object GetPatternProvider(int patternId)
        {
            return null;
        }

        public object GetPropertyValue(int propertyId)
        {
            if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
            {
                return Name;
            }

            if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
            {
                return ControlTypePropertyId;
            }

            if (propertyId == AutomationElementIdentifiers.AutomationIdProperty.Id)
            {
                return AutomationId;
            }

            if (propertyId == AutomationElementIdentifiers.ClassNameProperty.Id)
            {
                return ClassName;
            }

            return null;
        }

        public IRawElementProviderFragment Navigate(NavigateDirection direction)
        {
            switch (direction)
            {
                case NavigateDirection.Parent:
                    return GetParent();
                case NavigateDirection.NextSibling:
                    return GetNextSibling();
                case NavigateDirection.PreviousSibling:
                    return GetPreviousSibling();
                case NavigateDirection.FirstChild:
                    return GetFirstChild();
                case NavigateDirection.LastChild:
                    return GetLastChild();
                default:
                    return null;
            }
        }

        public IRawElementProviderSimple[] GetEmbeddedFragmentRoots()
        {
            return null;
        }

        public void SetFocus()
        {
        }
    }
}
