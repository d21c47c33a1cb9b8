/*
 * Holds one order line built from a chosen catalog option or label, with its quantity, price, fees
 * and a computed total. The numeric Quantity and the validatable text QuantityEntry are kept in
 * step: setting Quantity writes its text into QuantityEntry, and setting QuantityEntry parses the
 * text back into Quantity. The computed totals are recalculated on every read and stored through
 * SetProperty, so a read can also raise a change notification. IsBuyMode decides whether
 * TotalAmount adds the fee or the Csr part.
 */
using Module.Core.Validations;
using Prism.Mvvm;
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Module.Catalog.Models {
    public class OrderItemDTO : BindableBase {
        private ValidatableObject<string> _quantityEntry;

        /// <summary>
        /// The entry object must exist before anything sets Quantity, because the Quantity setter
        /// writes into it. Object initializers such as Quantity = 1 run after this constructor, so
        /// they are covered.
        /// </summary>
        public OrderItemDTO() {
            _quantityEntry = new ValidatableObject<string>();
            AddValidations();
        }

        #region Public Property
        public string Type { get; set; }
        public string SubType { get; set; }
        public string Name { get; set; }
        public string OptionName { get; set; }
        public string LabelName { get; set; }
        public string PriceType { get; set; }
        public DateTime TimeStamp { get; set; }
        /// <summary>
        /// With no OptionName this ends in a trailing space, e.g. "Bottle ".
        /// </summary>
        public string FullName => Name + " " + OptionName;
        public string Description { get; set; }
        public int WeightInGram { get; set; }
        public int Quantity {
            get => _quantity;
            set {
                SetProperty(ref _quantity, value);
                // Mirrors the number into the entry text, so Quantity = 3 leaves
                // QuantityEntry.Value as "3".
                _quantityEntry.Value = _quantity.ToString();
            }
        }

        public string Identifier { get; set; }
        public decimal PricePerQuantity {
            get => _pricePerQuantity;
            set => SetProperty(ref _pricePerQuantity, value);
        }

        public decimal Csr {
            get => _csr;
            set => SetProperty(ref _csr, value);
        }

        /// <summary>
        /// Recomputed on each read. For example, Csr 20 and Quantity 3 give 60.
        /// </summary>
        public decimal TotalCsr {
            get {
                SetProperty(ref _totalCsr, Csr * Quantity);
                return _totalCsr;
            }
        }
        public decimal PercentageFee {
            get => _percentageFee;
            set => SetProperty(ref _percentageFee, value);
        }
        public decimal AmountFee {
            get => _amountFee;
            set => SetProperty(ref _amountFee, value);
        }

        /// <summary>
        /// Built from AmountFee alone; PercentageFee does not enter this sum. For example,
        /// AmountFee 50 and Quantity 3 give 150.
        /// </summary>
        public decimal TotalFee {
            get {
                SetProperty(ref _totalFee, AmountFee * Quantity);
                return _totalFee;
            }
        }

        public string ImageUri { get; set; }

        /// <summary>
        /// In buy mode this is price times quantity plus TotalFee, otherwise price times quantity
        /// plus TotalCsr. For example, with price 1000, Quantity 3, AmountFee 50 and Csr 20, buy
        /// mode gives 3150 and the other mode gives 3060. The else branch covers every case the
        /// first branch does not.
        /// </summary>
        public decimal TotalAmount {
            get {
                if (_isBuyMode) {
                    SetProperty(ref _total, (PricePerQuantity * Quantity) + TotalFee);
                } else if (!_isBuyMode) {
                    SetProperty(ref _total, (PricePerQuantity * Quantity) + TotalCsr);
                }
                
                return _total;
            }
        }
       
        public bool IsEditMode {
            get => _isEditMode;
            set => SetProperty(ref _isEditMode, value);
        }

        public bool IsBuyMode {
            get => _isBuyMode;
            set => SetProperty(ref _isBuyMode, value);
        }

        /// <summary>
        /// Replaces the whole entry object and then parses its Value. Text that is empty or not an
        /// integer makes int.Parse throw FormatException, and the property change is not raised.
        /// The Quantity setter then writes the parsed number back into the new entry.
        /// </summary>
        public ValidatableObject<string> QuantityEntry {
            get => _quantityEntry;
            set {
                _quantityEntry = value;
                Quantity = int.Parse(_quantityEntry.Value);
                RaisePropertyChanged(() => QuantityEntry);
            }
        }
        #endregion
      
        #region Commands

        /// <summary>
        /// A new Command is created on every read. When run, it applies the two rules registered in
        /// AddValidations.
        /// </summary>
        public ICommand ValidateQuantityCommand => new Command(() => ValidateQuantity());

        #endregion

        #region Private Property
        private int _quantity;
        private decimal _total;
        private decimal _pricePerQuantity;
        private decimal _percentageFee;
        private decimal _amountFee;
        private decimal _totalFee;
        private decimal _csr;
        private decimal _totalCsr;
        /// <summary>
        /// Both flags start true, so a new item totals in buy mode until IsBuyMode is set to false.
        /// </summary>
        private bool _isEditMode = true;
        private bool _isBuyMode = true;
        #endregion

        #region Validations
        private bool ValidateQuantity() {
            return _quantityEntry.Validate();
        }

        /// <summary>
        /// Rules are checked in the order added: first that the text is present, then that it is
        /// numeric.
        /// </summary>
        private void AddValidations() {
            _quantityEntry.Validations.Add(new IsNotNullOrEmptyRule<string>() { ValidationMessage = "A quantity is required." });
            _quantityEntry.Validations.Add(new OnlyNumberRule() { ValidationMessage = "A quantity is not number." });
        }
        #endregion

        #region MVVM
        /// <summary>
        /// Turns a lambda such as () =&gt; QuantityEntry into the property name "QuantityEntry" and
        /// raises the change for it.
        /// </summary>
        public void RaisePropertyChanged<T>(Expression<Func<T>> property) {
            var name = GetMemberInfo(property).Name;
            OnPropertyChanged(name);
        }

        /// <summary>
        /// A body wrapped in a conversion is unwrapped to its member access. A body that is not a
        /// member access fails the cast with InvalidCastException.
        /// </summary>
        private MemberInfo GetMemberInfo(Expression expression) {
            MemberExpression operand;
            LambdaExpression lambdaExpression = (LambdaExpression)expression;

            if (lambdaExpression.Body is UnaryExpression) {
                UnaryExpression unaryExpression = (UnaryExpression)(lambdaExpression.Body);
                operand = (MemberExpression)(unaryExpression.Operand);
            } else {
                operand = (MemberExpression)(lambdaExpression.Body);
            }

            return operand.Member;
        }
        #endregion
    }
}
