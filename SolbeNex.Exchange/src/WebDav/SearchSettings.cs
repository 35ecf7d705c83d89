/*
 * Holds the parameters of a single search: which properties to load, result ranges, scope,
 * constraints, sort order and extra search roots. Constraints can be given either as WebDAV text
 * or as an Expression, and only one of them is kept as the source at a time. When only the
 * Expression is set, the text form is produced on first read and then cached. The collections are
 * created once and handed out directly, so callers fill them in place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using SolbeNex.Data;
using SolbeNex.Expressions;

namespace SolbeNex.Exchange.WebDav
{
    /// <summary>
    /// Stores most the internal parameters used by a search.
    /// </summary>
    public class SearchSettings
    {
        private readonly List<Uri> _AdditionalSearchRoots;
        private readonly PropertyDefinitionCollection _PropertiesToLoad;
        private readonly IList<Range> _Ranges;
        /// <summary>
        /// Paired with _Constraints: each setter clears the other field, so whichever was assigned
        /// last wins.
        /// </summary>
        private Expression _ConstraintExpression;
        private string _Constraints;
        private string _OrderBy;
        private SearchScope _Scope;

        /// <summary>
        /// The cast sends the call to the enumerable overload instead of back into this params
        /// constructor.
        /// </summary>
        public SearchSettings(params IPropertyDefinition[] propertiesToLoad) : this((IEnumerable<IPropertyDefinition>) propertiesToLoad )
        {}

        public SearchSettings(IEnumerable<IPropertyDefinition> propertiesToLoad)
        {
            // These lists are created once and never replaced, so references obtained from the
            // properties stay valid.
            _AdditionalSearchRoots = new List<Uri>();
            _Ranges = new List<Range>();

            Scope = SearchScope.Shallow;
            _PropertiesToLoad = new PropertyDefinitionCollection(propertiesToLoad);
        }

        public IList<Uri> AdditionalSearchRoots
        {
            [DebuggerStepThrough]
            get
            {
                return _AdditionalSearchRoots;
            }
        }

        public SearchScope Scope
        {
            get
            {
                return _Scope;
            }
            set
            {
                _Scope = value;
            }
        }

        public IList<Range> Ranges =>_Ranges;

        /// <summary>
        ///     Gets or sets the constraints that apply to the search.
        /// </summary>
        /// <value>The constraints for the search.</value>
        public string Constraints
        {
            get
            {
                // Formats the expression only once and reuses the text until either setter runs
                // again.
                if (_Constraints == null && _ConstraintExpression != null)
                {
                    _Constraints = _ConstraintExpression.ToString(new WebDavExpressionFormatter());
                }
                return _Constraints;
            }
            set
            {
                _Constraints = value;
                // Clearing the expression stops the getter from rebuilding text from an old
                // expression after null is assigned.
                _ConstraintExpression = null;
            }
        }

        public Expression ConstraintExpression
        {
            get
            {
                return _ConstraintExpression;
            }
            set
            {
                _ConstraintExpression = value;
                // Dropping the cached text makes the next Constraints read format this new
                // expression.
                _Constraints = null;
            }
        }

        /// <summary>
        ///     Gets or sets the 'ORDER BY' clause that applies to the search.
        /// </summary>
        /// <value>The 'ORDER BY' clause for the search.</value>
        public string OrderBy
        {
            get
            {
                return _OrderBy;
            }
            set
            {
                _OrderBy = value;
            }
        }

        public IList<IPropertyDefinition> PropertiesToLoad=>_PropertiesToLoad;
    }
}
