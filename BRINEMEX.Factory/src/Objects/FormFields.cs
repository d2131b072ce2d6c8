/*
 * Describes links between form fields. A FieldSource names one field by form id, cell id and
 * optional table id, and it collects the FieldTargets it feeds. FormFields gathers the sources.
 * Targets and sources keep insertion order, and duplicates are not checked.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Library;

namespace BRINEMEX.Factory.Objects
{

    internal class FieldSource : IFieldSource
    {
        private String formId;
        private String tableId = null;
        private String cellId;
        private List<IFieldTarget> targets = new List<IFieldTarget>();

        /// <summary>
        /// The table id is optional and stays null when omitted.
        /// </summary>
        public FieldSource(String _formId, String _cellId, String _tableId = null)
        {
            formId = _formId;
            cellId = _cellId;
            tableId = _tableId;
        }

        /// <summary>
        /// Builds a FieldTarget from the three ids; the cell id comes before the table id both here
        /// and in the FieldTarget constructor.
        /// </summary>
        public void AddFieldTarget(String targetFormId, String targetCellId, String targetTableId)
        {
            FieldTarget target = new FieldTarget(targetFormId, targetCellId, targetTableId);
            targets.Add(target);
        }

        public void AddFieldTarget(IFieldTarget fieldTarget)
        {
            targets.Add(fieldTarget);
        }

        public IEnumerable<IFieldTarget> Targets => targets;

        public string FormId => formId;

        public string TableId => tableId;

        public string CellId => cellId;
    }

    internal class FieldTarget : IFieldTarget
    {
        private readonly String formId;
        private readonly String tableId = null;
        private readonly String cellId;

        public FieldTarget(String _formId, String _cellId, String _tableId = null)
        {
            formId = _formId;
            cellId = _cellId;
            tableId = _tableId;
        }

        public string FormId => formId;

        public string TableId => tableId;

        public string CellId => cellId;
    }

    internal class FormFields : IFormFields
    {
        /// <summary>
        /// Returns the backing list itself, so sources added later by AddFieldSource are visible
        /// through it.
        /// </summary>
        public IEnumerable<IFieldSource> FieldsSource => fieldsSource;

        public void AddFieldSource(IFieldSource fieldSource)
        {
            fieldsSource.Add(fieldSource);
        }

        private List<IFieldSource> fieldsSource = new List<IFieldSource>();
    }
}
