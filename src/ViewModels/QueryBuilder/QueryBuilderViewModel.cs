/*
 * Owns the shared lists that every clause row reads, and the ordered list of clause rows, and
 * turns those rows into one table filter string. The parameterless constructor fills the and/or
 * words and the six comparison operators. The table constructor chains to it first, adds the three
 * system properties and starts with one empty clause. Rows are created and removed only through
 * AddClause and RemoveClause, so the rows that remain can be notified when positions shift.
 */
using AzureStorageManager.Constants;
using Microsoft.WindowsAzure.Storage.Table;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace AzureStorageManager.ViewModels.QueryBuilder
{
    class QueryBuilderViewModel : ViewModelBase
    {
        private TableViewModel vmTable;

        ObservableCollection<string> collectionAndOr = new ObservableCollection<string>();

        ObservableCollection<OperatorViewModel> collectionOperators = new ObservableCollection<OperatorViewModel>();

        ObservableCollection<ClauseViewModel> collectionConditions = new ObservableCollection<ClauseViewModel>();

        ObservableCollection<PropertyViewModel> collectionProperties = new ObservableCollection<PropertyViewModel>();

        public QueryBuilderViewModel(TableViewModel table)
            : this()
        {
            vmTable = table;

            collectionProperties.Add(new PropertyViewModel() { Name = TableConstants.PartitionKey, PropertyType = EdmType.String });
            collectionProperties.Add(new PropertyViewModel() { Name = TableConstants.RowKey, PropertyType = EdmType.String });
            collectionProperties.Add(new PropertyViewModel() { Name = TableConstants.Timestamp, PropertyType = EdmType.DateTime });

            collectionClauses.Add(new ClauseViewModel(this));

        }

        ObservableCollection<ClauseViewModel> collectionClauses = new ObservableCollection<ClauseViewModel>();

        /// <summary>
        /// Used alone, this builds no properties and no clauses.
        /// </summary>
        public QueryBuilderViewModel()
        {
            collectionAndOr.Add("and");
            collectionAndOr.Add("or");

            collectionOperators.Add(new OperatorViewModel() { Name = "eq", DisplayName = "Equal" });
            collectionOperators.Add(new OperatorViewModel() { Name = "gt", DisplayName = "Greater Than" });
            collectionOperators.Add(new OperatorViewModel() { Name = "ge", DisplayName = "Greater Than Or Equal" });
            collectionOperators.Add(new OperatorViewModel() { Name = "lt", DisplayName = "Less Than" });
            collectionOperators.Add(new OperatorViewModel() { Name = "le", DisplayName = "Less Then Or Equal" });
            collectionOperators.Add(new OperatorViewModel() { Name = "ne", DisplayName = "Not Equal" });
        }

        internal void AddClause()
        {
            this.collectionClauses.Add(new ClauseViewModel(this));
        }

        public ObservableCollection<string> AndOr { get { return collectionAndOr; } }
        public ObservableCollection<OperatorViewModel> Operators { get { return collectionOperators; } }
        public ObservableCollection<ClauseViewModel> Conditions { get { return collectionConditions; } }
        public ObservableCollection<PropertyViewModel> Properties { get { return collectionProperties; } }

        public ObservableCollection<ClauseViewModel> Clauses { get { return collectionClauses; } }

        /// <summary>
        /// After a removal every remaining row re-raises IsNotFirst, because any row may now be the
        /// first.
        /// </summary>
        public void RemoveClause(ClauseViewModel vmClause)
        {
            collectionClauses.Remove(vmClause);
            foreach (var item in collectionClauses)
            {
                item.RaiseClausesChangedEvents();
            }
        }

        /// <summary>
        /// Rows are combined left to right with each row's own and/or. For example, with A
        /// complete, B missing an operator and C complete with "or", B is skipped and the result is
        /// (A) or (C). If the first rows are incomplete, the first complete row starts the string
        /// and its and/or is ignored. No rows gives an empty string; if every row is incomplete,
        /// the result is null.
        /// </summary>
        public string GetQueryString()
        {
            string queryString = string.Empty;

            foreach (var vmClause in collectionClauses)
            {
                var vmClauseQueryString = vmClause.GetQueryString();

                if (string.IsNullOrEmpty(queryString))
                {
                    queryString = vmClause.GetQueryString();
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(vmClauseQueryString))
                        queryString = TableQuery.CombineFilters(queryString, vmClause.SelectedAndOr, vmClauseQueryString);
                }
            }
            return queryString;
        }
    }
}
