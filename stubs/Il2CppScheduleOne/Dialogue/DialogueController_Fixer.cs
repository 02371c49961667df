// Stand-in for the game's Fixer dialogue: pick an employee type, hear the pay, confirm to pay the fee and hire.
using System.Linq;
using System.Runtime.CompilerServices;
using Il2CppScheduleOne.Employees;
using Il2CppScheduleOne.Money;
using Il2CppScheduleOne.Variables;

namespace Il2CppScheduleOne.Dialogue
{
    public partial class DialogueController_Fixer
    {
        public const string SelectEmployeeLabel = "SELECT_EMPLOYEE";

        public const string FinalizeLabel = "FINALIZE";

        public const string ConfirmChoice = "CONFIRM";

        public EEmployeeType selectedEmployeeType;

        public Property.Property selectedProperty;

        public bool lastConfirmationWasInitial;

        public DialogueHandler handler;

        public string FinalizeText = "That's <SIGN_FEE> up front, then <DAILY_WAGE> a day.";

        // The line the Fixer is saying and the choices on offer.
        public string CurrentText = "";

        public Il2CppSystem.Collections.Generic.List<DialogueChoiceData> CurrentChoices = new();

        // Why the last refused choice was refused.
        public string LastInvalidReason;

        protected internal override void Awake() =>
            handler = GetComponent<DialogueHandler>() ?? gameObject.AddComponent<DialogueHandler>();

        // The dialogue reaches the employee list: the vanilla types, then any changes to the list.
        public void StartHiring()
        {
            var choices = new Il2CppSystem.Collections.Generic.List<DialogueChoiceData>();
            foreach (var (label, text) in new[] { ("Botanist", "Botanist"), ("Packager", "Handler"), ("Chemist", "Chemist"), ("Cleaner", "Cleaner") })
                choices.Add(new DialogueChoiceData { ChoiceLabel = label, ChoiceText = text });
            ModifyChoiceList(SelectEmployeeLabel, ref choices);
            CurrentText = "Who do you need?";
            CurrentChoices = choices;
        }

        // The player clicks a choice: a valid one runs; an employee leads to the quote, CONFIRM ends
        // the dialogue. False when the choice was refused.
        public bool Choose(string choiceLabel)
        {
            if (!CheckChoice(choiceLabel, out var invalidReason))
            {
                LastInvalidReason = invalidReason;
                return false;
            }
            LastInvalidReason = null;
            var employeeChoice = choiceLabel != ConfirmChoice && CurrentChoices.Any(choice => choice.ChoiceLabel == choiceLabel);
            ChoiceCallback(choiceLabel);
            CurrentChoices = new Il2CppSystem.Collections.Generic.List<DialogueChoiceData>();
            if (employeeChoice)
            {
                CurrentText = ModifyDialogueText(FinalizeLabel, FinalizeText);
                CurrentChoices.Add(new DialogueChoiceData { ChoiceLabel = ConfirmChoice, ChoiceText = "Deal" });
            }
            else CurrentText = "";
            return true;
        }

        // The Fixer keeps its node's choices as they are.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ModifyChoiceList(string dialogueLabel, ref Il2CppSystem.Collections.Generic.List<DialogueChoiceData> existingChoices)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChoiceCallback(string choiceLabel)
        {
            switch (choiceLabel)
            {
                case "Botanist": selectedEmployeeType = EEmployeeType.Botanist; break;
                case "Packager": selectedEmployeeType = EEmployeeType.Handler; break;
                case "Chemist": selectedEmployeeType = EEmployeeType.Chemist; break;
                case "Cleaner": selectedEmployeeType = EEmployeeType.Cleaner; break;
                case ConfirmChoice: Hire(); break;
            }
        }

        private void Hire()
        {
            var employees = EmployeeManager.Instance;
            if (employees == null || selectedProperty == null) return;
            var fee = employees.GetEmployeePrefab(selectedEmployeeType)?.SigningFee ?? 0f;
            MoneyManager.Instance?.ChangeCashBalance(-fee);
            employees.CreateEmployee(selectedProperty, selectedEmployeeType);
            var variables = VariableDatabase.Instance;
            lastConfirmationWasInitial = variables != null && !variables.GetValue<bool>("ClipboardAcquired");
            if (lastConfirmationWasInitial) variables.SetVariableValue("ClipboardAcquired", true.ToString(), true);
        }

        // The quote: <SIGN_FEE> and <DAILY_WAGE> become the selected type's pay.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ModifyDialogueText(string dialogueLabel, string dialogueText)
        {
            var prefab = EmployeeManager.Instance?.GetEmployeePrefab(selectedEmployeeType);
            if (dialogueText == null || prefab == null) return dialogueText;
            return dialogueText
                .Replace("<SIGN_FEE>", MoneyManager.FormatAmount(prefab.SigningFee))
                .Replace("<DAILY_WAGE>", MoneyManager.FormatAmount(prefab.DailyWage));
        }

        // CONFIRM needs a property with room and cash for the signing fee.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CheckChoice(string choiceLabel, out string invalidReason)
        {
            invalidReason = "";
            if (choiceLabel != ConfirmChoice) return true;
            if (selectedProperty != null && selectedProperty.Employees.Count >= selectedProperty.EmployeeCapacity)
            {
                invalidReason = "Property is full";
                return false;
            }
            var fee = EmployeeManager.Instance?.GetEmployeePrefab(selectedEmployeeType)?.SigningFee ?? 0f;
            if ((MoneyManager.Instance?.cashBalance ?? 0f) >= fee) return true;
            invalidReason = "Insufficient cash";
            return false;
        }
    }
}
