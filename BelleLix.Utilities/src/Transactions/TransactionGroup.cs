/*
 * Groups transactions into one composite transaction that can itself be nested or recorded.
 * Execute runs the sub-transactions in the order they were added, and Unexecute reverts them in
 * reverse order, so the last one applied is the first reverted. ToString raises the shared indent
 * around its children so nested groups print one level deeper.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BelleLix.Utilities.Transactions
{
	/// <summary>
	/// 将多个交易集合在一起，组成逻辑上的交易单元，且其本身也是一项交易
	/// </summary>
	public class TransactionGroup : Transaction
	{
		public string GroupName { private get; set; }

		/// <summary>
		/// Returns the live list, so changes made through it change what Execute and Unexecute run.
		/// </summary>
		public List<Transaction> SubTransactions { get { return _subTransactions; } }

		List<Transaction> _subTransactions = new List<Transaction>();

		public override void Execute()
		{
			// 按序加入的再执行（正序执行）
			for (int i = 0; i < _subTransactions.Count; ++i)
			{
				_subTransactions[i].Execute();
			}
		}

		public override void Unexecute()
		{
			// 按序加入的再撤销（逆序撤销）
			for (int i = _subTransactions.Count - 1; i >= 0; --i)
			{
				_subTransactions[i].Unexecute();
			}
		}

		public void Add(Transaction subTransaction)
		{
			_subTransactions.Add(subTransaction);
		}

		public void Insert(int index, Transaction subTransaction)
		{
            _subTransactions.Insert(index, subTransaction);
		}

		public override string ToString()
		{
			StringBuilder result = new StringBuilder();
			result.Append(DumpIndent).AppendLine("TransactionGroup...");
			// Lowered again before the closing line, so sibling output returns to this group's
			// depth.
			IndentToString();
			foreach (Transaction subTransaction in _subTransactions)
			{
				result.AppendLine(subTransaction.ToString());
			}
			UnindentToString();
			result.Append(DumpIndent).AppendLine("Done.");
			return result.ToString();
		}
	}
}
