/*
 * Edits one pricing group: its two percentages, its pricing script and the list of script
 * variables shown beside the script. The constructor copies the entity's values into properties,
 * builds a ScriptEditorViewModel whose parameter factory is CreateParameters, and wires up the
 * commands. ViewModelFromEntity reloads the group and rebuilds Variables from every stored
 * ScriptVariable, plus one read-only int entry per system variable; CreateParameters turns that
 * list into the script's parameter dictionary. OK runs SaveEntity, which tests the script and then
 * creates, updates or deletes the Script row. The view closes only when SaveEntity returns true.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using Common.DataModel.Interfaces;
using Common.UI.Collections;
using Common.UI.ViewModels;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using Common.Utils;
using Common.Utils.Misc;
using Microsoft.EntityFrameworkCore;
using BriveMex.CommonLib.Helpers;
using BriveMex.CommonLib.Pricing;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using Telerik.Windows.Controls;
using Tomers.WPF.Localization;
using System.Windows.Media.Effects;

namespace BriveMex.MainUI.ViewModels
{
    public class PricingGroupViewModel : PricingGroupCategoryViewModel
    {
        #region Variables
        public DelegateCommand AddVariableCommand { get; set; }
        public DelegateCommand DeleteVariableCommand { get; set; }
        public DelegateCommand TestScriptCommand { get; set; }

        /// <summary>
        /// The entity stores a decimal and this property converts in both directions. A double
        /// beyond decimal's range, or NaN, throws OverflowException when assigned.
        /// </summary>
        public double PurchaseDiscountPercent
        {
            get => (double)Entity.PurchaseDiscountPercent;
            set
            {
                Entity.PurchaseDiscountPercent = (decimal)value;
                OnPropertyChanged(nameof(PurchaseDiscountPercent));
            }
        }

        /// <summary>
        /// Uses the same double-to-decimal conversion as PurchaseDiscountPercent, with the same
        /// overflow rule.
        /// </summary>
        public double GrossProfitPercent
        {
            get => (double)Entity.GrossProfitPercent;
            set
            {
                Entity.GrossProfitPercent = (decimal)value;
                OnPropertyChanged(nameof(GrossProfitPercent));
            }
        }

        private ObservableCollectionEx<VariableViewModel> _variables;
        public ObservableCollectionEx<VariableViewModel> Variables
        {
            get => _variables;
            set
            {
                _variables = value;
                OnPropertyChanged(nameof(Variables));
            }
        }

        private VariableViewModel _selectedVariable;
        public VariableViewModel SelectedVariable
        {
            get => _selectedVariable;
            set
            {
                _selectedVariable = value;
                OnPropertyChanged(nameof(SelectedVariable));
            }
        }

        private ScriptEditorViewModel _scriptEditor;
        /// <summary>
        /// Holds the script text being edited. SaveEntity reads its Result, not the Script
        /// property.
        /// </summary>
        public ScriptEditorViewModel ScriptEditor
        {
            get => _scriptEditor;
            set
            {
                _scriptEditor = value;
                OnPropertyChanged(nameof(ScriptEditor));
            }
        }

        private string _script;
        /// <summary>
        /// Holds the saved code. It is set from the entity at construction and updated by
        /// SaveEntity after writing; edits in progress stay in ScriptEditor.
        /// </summary>
        public string Script
        {
            get => _script;
            set
            {
                _script = value;
                OnPropertyChanged(nameof(Script));
            }
        }

        public override bool AllowDrop => false;

        public override System.Windows.FontWeight FontWeight => System.Windows.FontWeights.Normal;

        #endregion

        /// <summary>
        /// pg.Script may be null; in that case both Script and the editor start with null code.
        /// </summary>
        public PricingGroupViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices,
            PricingGroup pg, Action<NotifyCollectionChangedEventArgs> childrenChanged) :
            base(parent, commonServices, pg, childrenChanged)
        {
            this.Name = pg.Name;
            this.Script = pg.Script?.Code;
            this.PurchaseDiscountPercent = (double)pg.PurchaseDiscountPercent;
            this.GrossProfitPercent = (double)pg.GrossProfitPercent;

            // CreateParameters is passed as a delegate, so the editor builds parameters from
            // whatever Variables holds when it calls it, not from a snapshot taken here.
            this.ScriptEditor = new ScriptEditorViewModel(pg.Script?.Code, CreateParameters, false)
            {
                ShowOkCancelButtons = false
            };

            this.AddVariableCommand = new DelegateCommand(AddVariableCommand_Execute);
            this.DeleteVariableCommand = new DelegateCommand(DeleteVariableCommand_Execute, DeleteVariableCommand_CanExecute);
            this.TestScriptCommand = new DelegateCommand(TestScriptCommand_Execute);
            this.Commands.AddRange(new DelegateCommand[] { this.AddVariableCommand, this.DeleteVariableCommand });

            this.IsAutoInvalidateEnabled = true;
        }

        #region Custom part handling
        /// <summary>
        /// A non-empty script that fails TestScript(true) shows an error and returns false.
        /// Otherwise SetResult moves the editor text into Result and the entity is written.
        /// ScriptIsEmpty short-circuits, so an empty script is never tested.
        /// </summary>
        private bool SaveEntity()
        {
            if (ScriptEditor.ScriptIsEmpty || ScriptEditor.TestScript(true))
            {
                ScriptEditor.SetResult();
            }
            else
            {
                string translation = LanguageDictionary.Current.Translate(
                    "Loc.BriveMex.Common.ErrorInScriptFixPlease", "Text",
                    "Skriptissä on virhe - korjaa virhe ennen tallentamista.");

                _dialogService.ShowErrorDialog(translation);
                return false;
            }

            // HasError is checked again after SetResult. When it is set, nothing is written, but
            // the method still returns true.
            if (!ScriptEditor.HasError)
            {
                Script script = null;
                using (var context = _dataContextFactory.GetContext(false))
                {
                    // Entity is attached to this new context and marked Modified, so SaveChanges
                    // writes all its scalar values, including both percentages.
                    context.Attach(Entity);
                    context.SetState(Entity, Microsoft.EntityFrameworkCore.EntityState.Modified);

                    // A non-empty Result either updates the linked Script row or creates a new one
                    // and links it to the group. An empty Result deletes the linked Script row if
                    // there is one.
                    if (!string.IsNullOrEmpty(ScriptEditor.Result))
                    {
                        if (Entity.Script != null)
                        {
                            script = Entity.Script;
                            context.Attach(script);
                            script.Code = ScriptEditor.Result;
                        }
                        else
                        {
                            script = new Script();

                            script.Code = ScriptEditor.Result;

                            context.Add(script);
                            Entity.Script = script;
                        }

                        Script = script.Code;
                    }
                    else
                    {
                        script = null;

                        if (Entity.Script != null)
                        {
                            context.Delete(Entity.Script);
                        }
                        else
                        {
                            Entity.Script = null;
                        }

                        Script = null;
                    }

                    context.SaveChanges();
                }

                // This runs after SaveChanges, so a newly added Script carries the Id assigned on
                // save. With no script, the foreign key becomes null.
                Entity.ScriptId = script?.Id != null ? (int?)script.Id : null;
            }

            return true;
        }

        /// <summary>
        /// The whole load runs synchronously and the result is wrapped with Task.FromResult. First
        /// throws InvalidOperationException if no group with this Id exists.
        /// </summary>
        protected override Task<PricingGroup> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            var entityFromDb = context.GetQuery<PricingGroup>().First(x => x.Id == Entity.Id);

            var vars = new List<VariableViewModel>();

            // script muuttujat
            vars = context.GetQuery<ScriptVariable>().ToList().Select(x =>
            {
                return new VariableViewModel(this, this.CommonServices, x, true, true);
            }).ToList();

            // system muuttujat
            foreach (ScriptSystemVariable sv in PriceRowProvider.GetSystemVariables().Keys)
            {
                // Tätä ei saa olla ohjelmassa mihinkään kohtaan, mutta ViewModelissä ja DB:ssä
                // system muuttujat tarvitaan. Alla väliaikainen malli, tarvittaessa ViewModel
                // voidaan korvata ihan oikealla, jos UI:ssa täytyy tehdä JOTAIN muutoksia.
                var testVar = new ScriptVariable()
                {
                    Name = sv.ToString(),
                    VariableName = sv.ToString(),
                    TypeFullName = typeof(int).FullName
                };

                vars.Add(new VariableViewModel(this, this.CommonServices, testVar, true, true));
            }

            // sitten UI:hin
            this.Variables = new ObservableCollectionEx<VariableViewModel>(vars);

            return Task.FromResult<PricingGroup>(entityFromDb);
        }

        /// <summary>
        /// Requires Variables to be loaded. The entities behind it, system entries included, are
        /// passed to PriceRowProvider.CreateParameters.
        /// </summary>
        private Dictionary<string, object> CreateParameters()
        {
            return PriceRowProvider.CreateParameters(Variables.Select(x => x.Entity).ToList());
        }

        #endregion

        #region Commands

        /// <summary>
        /// Closes only when SaveEntity returns true, so a failed script test keeps the editor open.
        /// </summary>
        protected override void OkCommand_Execute(object obj)
        {
            if (SaveEntity())
                this.Close();
        }

        /// <summary>
        /// Adds a blank, fully read-only variable to the in-memory list only; nothing is written to
        /// the database here.
        /// </summary>
        private void AddVariableCommand_Execute(object obj)
        {
            this.Variables.Add(new VariableViewModel(this, this.CommonServices, new ScriptVariable(), true, true));
        }

        /// <summary>
        /// Removes the selected variable from the in-memory list only.
        /// </summary>
        private void DeleteVariableCommand_Execute(object obj)
        {
            this.Variables.Remove(this.SelectedVariable);
        }
        private bool DeleteVariableCommand_CanExecute(object obj)
        {
            return this.SelectedVariable != null;
        }

        /// <summary>
        /// Passes a null parameter to the editor's own test handler.
        /// </summary>
        private void TestScriptCommand_Execute(object obj)
        {
            this.ScriptEditor.TestScriptCommandExecuted(null);
        }

        #endregion
    }
}
