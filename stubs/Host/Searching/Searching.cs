// Stand-in for the host framework: the search of the host's navigator. Navigator entries take
// part by implementing the ISearch* interfaces; an instrument names the criteria it supports.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using torneTec.Visualization.Navigator;

namespace torneTec.Visualization.Searching
{
    public interface ISearchByInvalidConnection
    {
        bool Search();
    }

    public interface ISearchByUnconnected
    {
        bool Search();
    }

    public interface ISearchByUnresolvedMapping
    {
        bool Search();
    }

    public interface ISearchByVariableName
    {
        bool Search(string searchPhrase);
    }

    public interface ISearchByVariableName2 : ISearchByVariableName
    {
        bool Search(string searchPhrase, bool withRegularExpressions);
    }

    public interface ISearchFullText
    {
        bool Search(string searchPhrase);
    }

    public interface ISearchFullText2 : ISearchFullText
    {
        bool Search(string searchPhrase, bool withRegularExpressions);
    }

    public static class SearchHelper
    {
        /// <summary>
        /// True if the text contains the phrase (case-insensitive), or, with regular expressions,
        /// if the pattern matches the text. With removeSignalSource, a leading signal source
        /// ("source://" or "source:" before the first '/') is taken off the text first. An empty
        /// phrase matches everything; an invalid pattern matches nothing.
        /// </summary>
        public static bool Search(string text, string searchPhrase, bool withRegularExpressions, bool removeSignalSource)
        {
            text ??= string.Empty;
            if (removeSignalSource)
            {
                text = RemoveSignalSource(text);
            }
            if (string.IsNullOrEmpty(searchPhrase))
            {
                return true;
            }
            if (!withRegularExpressions)
            {
                return text.IndexOf(searchPhrase, StringComparison.OrdinalIgnoreCase) >= 0;
            }
            try
            {
                return Regex.IsMatch(text, searchPhrase, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        private static string RemoveSignalSource(string text)
        {
            var scheme = text.IndexOf("://", StringComparison.Ordinal);
            if (scheme >= 0)
            {
                return text.Substring(scheme + 3);
            }
            var colon = text.IndexOf(':');
            var slash = text.IndexOf('/');
            return colon >= 0 && (slash < 0 || colon < slash) ? text.Substring(colon + 1) : text;
        }
    }

    /// <summary>Names the search criteria (SearchCriterion* types) an instrument's entries support.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SupportedSearchCriteriaAttribute : Attribute
    {
        public SupportedSearchCriteriaAttribute(params Type[] criteria)
        {
            Criteria = criteria ?? Type.EmptyTypes;
        }

        public Type[] Criteria { get; }
    }

    /// <summary>One criterion of the navigator search, applied to a navigator entry.</summary>
    public abstract class SearchCriterion
    {
        public abstract bool Matches(object entry);
    }

    /// <summary>A criterion with a search phrase.</summary>
    public abstract class SearchCriterionWithPhrase : SearchCriterion
    {
        protected SearchCriterionWithPhrase(string searchPhrase, bool withRegularExpressions)
        {
            SearchPhrase = searchPhrase;
            WithRegularExpressions = withRegularExpressions;
        }

        public string SearchPhrase { get; }

        public bool WithRegularExpressions { get; }
    }

    public class SearchCriterionFullText : SearchCriterionWithPhrase
    {
        public SearchCriterionFullText(string searchPhrase, bool withRegularExpressions)
            : base(searchPhrase, withRegularExpressions)
        {
        }

        public override bool Matches(object entry) => entry switch
        {
            ISearchFullText2 s2 => s2.Search(SearchPhrase, WithRegularExpressions),
            ISearchFullText s => s.Search(SearchPhrase),
            _ => false,
        };
    }

    public class SearchCriterionVariableName : SearchCriterionWithPhrase
    {
        public SearchCriterionVariableName(string searchPhrase, bool withRegularExpressions)
            : base(searchPhrase, withRegularExpressions)
        {
        }

        public override bool Matches(object entry) => entry switch
        {
            ISearchByVariableName2 s2 => s2.Search(SearchPhrase, WithRegularExpressions),
            ISearchByVariableName s => s.Search(SearchPhrase),
            _ => false,
        };
    }

    /// <summary>Matches an instrument entry whose first text element (the instrument's name) matches.</summary>
    public class SearchCriterionInstrumentName : SearchCriterionWithPhrase
    {
        public SearchCriterionInstrumentName(string searchPhrase, bool withRegularExpressions)
            : base(searchPhrase, withRegularExpressions)
        {
        }

        public override bool Matches(object entry)
        {
            var name = (entry as INavigatorInfo)?.Elements.OfType<NavigatorItemTextElement>().FirstOrDefault()?.Text;
            return name != null && SearchHelper.Search(name, SearchPhrase, WithRegularExpressions, removeSignalSource: false);
        }
    }

    public class SearchCriterionUnconnected : SearchCriterion
    {
        public override bool Matches(object entry) => entry is ISearchByUnconnected s && s.Search();
    }

    public class SearchCriterionInvalidConnection : SearchCriterion
    {
        public override bool Matches(object entry) => entry is ISearchByInvalidConnection s && s.Search();
    }

    public class SearchCriterionUnresolvedMapping : SearchCriterion
    {
        public override bool Matches(object entry) => entry is ISearchByUnresolvedMapping s && s.Search();
    }
}
