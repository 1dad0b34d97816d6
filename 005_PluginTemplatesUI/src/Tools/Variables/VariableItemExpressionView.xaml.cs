/*
 * Renders a variable's expression as coloured runs in ExpressionBox, taking each run's brush from
 * Brushes by formula element type. A change to Expression, Brushes or VariableType rebuilds the
 * runs, and nothing is drawn until all three are set. Measured expressions are split into first
 * character, middle and last character. Text is wrapped in quotes, and other types are tokenized
 * by FormulaInterpreter.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Templates.Engine.Variables.Expressions;
using ValueType = Templates.Engine.Variables.ValueType;

namespace Plugin.Templates.UI.Tools.Variables
{
	/// <summary>
	/// Interaction logic for VariableItemExpressionView.xaml
	/// </summary>
	public partial class VariableItemExpressionView
	{
		public VariableItemExpressionView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// new hides an inherited member of the same name so this dependency property is used
		/// instead.
		/// </summary>
		public new string Expression
		{
			get { return (string)GetValue(ExpressionProperty); }
			set { SetValue(ExpressionProperty, value); }
		}

		/// <summary>
		/// All three properties share one callback, so a change to any of them redraws the whole
		/// expression.
		/// </summary>
		public static readonly DependencyProperty ExpressionProperty =
			DependencyProperty.Register(nameof(Expression), typeof(string), typeof(VariableItemExpressionView),
				new FrameworkPropertyMetadata(null, OnValueChanged));

		public Dictionary<FormulaElementType, Brush> Brushes
		{
			get { return (Dictionary<FormulaElementType, Brush>)GetValue(BrushesProperty); }
			set { SetValue(BrushesProperty, value); }
		}

		public static readonly DependencyProperty BrushesProperty =
			DependencyProperty.Register(nameof(Brushes), typeof(Dictionary<FormulaElementType, Brush>), typeof(VariableItemExpressionView),
				new FrameworkPropertyMetadata(null, OnValueChanged));

		public new ValueType? VariableType
		{
			get { return (ValueType?)GetValue(VariableTypeProperty); }
			set { SetValue(VariableTypeProperty, value); }
		}

		public static readonly DependencyProperty VariableTypeProperty =
			DependencyProperty.Register(nameof(VariableType), typeof(ValueType?), typeof(VariableItemExpressionView),
				new FrameworkPropertyMetadata(null, OnValueChanged));
		
		private static void OnValueChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			((VariableItemExpressionView) d).ConstructExpression();
		}

		private void ConstructExpression()
		{
			if (Expression == null || Brushes == null || VariableType == null)
				return;
			// Cleared first so repeated rebuilds do not append runs.
			ExpressionBox.Inlines.Clear();

			if (VariableType == ValueType.Measured)
			{
				// Needs at least two characters; for "(x)" the runs are "(", "x" and ")".
				ExpressionBox.Inlines.Add(new Run(Expression[0].ToString()) { Foreground = Brushes[FormulaElementType.OpenParenthesis] });
				ExpressionBox.Inlines.Add(new Run(Expression.Substring(1, Expression.Length - 2)) { Foreground = Brushes[FormulaElementType.Variable] });
				ExpressionBox.Inlines.Add(new Run(Expression[Expression.Length - 1].ToString()) { Foreground = Brushes[FormulaElementType.CloseParenthesis] });
				return;
			}
			if (VariableType == ValueType.Text)
			{
				ExpressionBox.Inlines.Add(new Run("\"") { Foreground = Brushes[FormulaElementType.Text] });
				ExpressionBox.Inlines.Add(new Run(Expression) { Foreground = Brushes[FormulaElementType.Text] });
				ExpressionBox.Inlines.Add(new Run("\"") { Foreground = Brushes[FormulaElementType.Text] });
				return;
			}

			foreach (var r in FormulaInterpreter.BreakAlgebraicFormula(Expression))
			{
				if (r.Key == FormulaElementType.Number)
				{
					var value = r.Value;
					// Numbers keep at most three decimals, without rounding: for "12.34567", idx
					// is 2 and the length is 8, so Remove(6) gives "12.345". "1.234" is left
					// whole, and a number starting with "." is never shortened because idx must be
					// above 0.
					var idx = r.Value.IndexOf('.');
					if (idx > 0 && value.Length - idx > 4)
					{
						value = value.Remove(idx + 4);
					}
					ExpressionBox.Inlines.Add(new Run(value) { Foreground = Brushes[r.Key] });
				}
				else
					ExpressionBox.Inlines.Add(new Run(r.Value) { Foreground = Brushes[r.Key] });
			}
		}
	}
}
