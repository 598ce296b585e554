/*
 * Represents one condition row in the table query builder: a property, a comparison operator, a
 * typed value and the and/or word that joins it to the rows before it. The operator, property and
 * and/or lists are not owned by the row; it reads them from its QueryBuilderViewModel, so every
 * row offers the same choices. The builder calls GetQueryString on each row and combines the
 * results. Removal goes back through the builder, which then tells the rows that are left to
 * refresh IsNotFirst.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Markup;
using Microsoft.WindowsAzure.Storage.Table;
using System.Windows;
using System.Windows.Controls;


namespace AzureStorageManager.ViewModels.QueryBuilder
{
    class ClauseViewModel : ViewModelBase
    {
        /// <summary>
        /// Set once in the constructor. Every list and the removal path depend on it.
        /// </summary>
        QueryBuilderViewModel QueryBuilder;

        public ClauseViewModel(QueryBuilderViewModel vmQueryBuilder)
        {
            this.QueryBuilder = vmQueryBuilder;

            // Defaults to the first entries, which are "and" and "eq" when the builder is made by
            // its constructors. Both lists must already be filled, or indexing [0] throws.
            // SelectedProperty stays null, so the row adds nothing to the query until a property
            // is chosen.
            SelectedAndOr = AndOr[0];
            SelectedOperator = Operators[0];
        }

        public ObservableCollection<string> AndOr { get { return this.QueryBuilder.AndOr; } }
        /// <summary>
        /// Compares the row's position in the builder's list. The first row has no earlier row to
        /// join to, so it reports false there.
        /// </summary>
        public bool IsNotFirst { get { return this.QueryBuilder.Clauses.IndexOf(this) != 0; } }


        /// <summary>
        /// Called by the builder after a removal. Removing the first row changes which row is
        /// first, and bindings only re-read IsNotFirst when it is raised. Adding a row at the end
        /// does not need this.
        /// </summary>
        public void RaiseClausesChangedEvents()
        {
            this.RaisePropertyChanged(() => this.IsNotFirst);
        }

        public ObservableCollection<OperatorViewModel> Operators { get { return this.QueryBuilder.Operators; } }
        public ObservableCollection<PropertyViewModel> Properties { get { return this.QueryBuilder.Properties; } }

        #region SelectedAndOr

        string selectedAndOr;

        public string SelectedAndOr
        {
            get { return selectedAndOr; }
            set
            {
                if (selectedAndOr == value) return;
                selectedAndOr = value;
                RaisePropertyChanged("SelectedAndOr");
            }
        }
        #endregion

        #region SelectedOperator
        OperatorViewModel selectedOperator = null;
        public OperatorViewModel SelectedOperator
        {
            get { return selectedOperator; }
            set
            {
                if (selectedOperator == value)
                    return;
                selectedOperator = value;
                RaisePropertyChanged("SelectedOperator");
            }
        }
        #endregion

        #region SelectedProperty
        PropertyViewModel selectedProperty = null;
        public PropertyViewModel SelectedProperty
        {
            get { return selectedProperty; }
            set
            {
                if (selectedProperty == value)
                    return;
                selectedProperty = value;
                RaisePropertyChanged("SelectedProperty");
            }
        }
        #endregion

        #region Value
        string _value;

        public string Value
        {
            get { return _value; }
            set
            {
                if (_value == value) return;
                _value = value;
                RaisePropertyChanged("Value");
            }
        }
        #endregion

        /// <summary>
        /// Returns null until both a property and an operator are chosen; the builder then skips
        /// this clause. The value is read as the property's type, so a date is compared as a date;
        /// text that does not read as that type throws FormatException.
        /// </summary>
        public string GetQueryString()
        {
            if (SelectedProperty == null || SelectedOperator == null)
                return null;
            // For example, an Int32 property Age with operator "gt" and value "5" gives the filter
            // Age gt 5. The value is parsed with the current culture.
            switch (SelectedProperty.PropertyType)
            {
                case EdmType.DateTime: return TableQuery.GenerateFilterConditionForDate(SelectedProperty.Name, SelectedOperator.Name, DateTimeOffset.Parse(Value));
                case EdmType.Int32: return TableQuery.GenerateFilterConditionForInt(SelectedProperty.Name, SelectedOperator.Name, int.Parse(Value));
                case EdmType.Int64: return TableQuery.GenerateFilterConditionForLong(SelectedProperty.Name, SelectedOperator.Name, long.Parse(Value));
                case EdmType.Double: return TableQuery.GenerateFilterConditionForDouble(SelectedProperty.Name, SelectedOperator.Name, double.Parse(Value));
                case EdmType.Boolean: return TableQuery.GenerateFilterConditionForBool(SelectedProperty.Name, SelectedOperator.Name, bool.Parse(Value));
                case EdmType.Guid: return TableQuery.GenerateFilterConditionForGuid(SelectedProperty.Name, SelectedOperator.Name, Guid.Parse(Value));
            }
            // String and any other type fall through to this case. The raw text is quoted, so
            // PartitionKey, eq and abc give PartitionKey eq 'abc'.
            return TableQuery.GenerateFilterCondition(SelectedProperty.Name, SelectedOperator.Name, Value);
        }

        #region RemoveCommand
        public void Remove()
        {
            this.QueryBuilder.RemoveClause(this);
        }
        #endregion

    }
}
