/*
 * Keeps a single global undo history in two static stacks. Execute or Add numbers a transaction,
 * pushes it on the undo stack, empties the redo stack and raises TransactionAdded. Undo and Redo
 * revert or reapply the top entry, move it to the other stack, then raise their event; both do
 * nothing when their stack is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BelleLix.Utilities.Transactions
{
	public static class TransactionManager
	{
		private static Stack<ITransaction> _undoStack = new Stack<ITransaction>();
		private static Stack<ITransaction> _redoStack = new Stack<ITransaction>();
		/// <summary>
		/// Next id to hand out; Reset leaves it alone, so ids keep rising.
		/// </summary>
		private static uint _id = 1;

		[CLSCompliant(false)]
		public static uint CurrentTransactionId { get { return _id; } }

		public static void Execute(ITransaction transaction)
		{
			// Add comes first, so listeners hear of the transaction before its Execute runs.
			Add(transaction);
			transaction.Execute();
		}

		public static void Add(ITransaction transaction)
		{
			transaction.Id = _id++;
			_undoStack.Push(transaction);
			_redoStack.Clear();		// because _undoStack has changed so clear _redoStack!!!
			Log.Notice("Added Transaction: {0}.", transaction.ToString());
			if (TransactionAdded != null) { TransactionAdded(); }
		}

		public static bool CanUndo { get { return _undoStack.Count > 0; } }

		public static void Undo()
		{
			if (!CanUndo) return;
			// Unexecute runs before the pop, so if it throws the entry stays on the undo stack.
			_undoStack.Peek().Unexecute();
			_redoStack.Push(_undoStack.Pop());
			if (UndoExecuted != null) UndoExecuted();
		}

		public static bool CanRedo { get { return _redoStack.Count > 0; } }

		public static void Redo()
		{
			if (!CanRedo) return;
			_redoStack.Peek().Execute();
			_undoStack.Push(_redoStack.Pop());
			if (RedoExecuted != null) RedoExecuted();
		}

		public delegate void TransactionAddedEventHandler();
		public static event TransactionAddedEventHandler TransactionAdded;

		public delegate void UndoExecutedEventHandler();
		public static event UndoExecutedEventHandler UndoExecuted;

		public delegate void RedoExecutedEventHandler();
		public static event RedoExecutedEventHandler RedoExecuted;

		public static void Reset()
		{
			_undoStack.Clear();
			_redoStack.Clear();
		}

		public static string Dump()
		{
			// Undo与Redo的交易List应该是按时间前后依次合并的List
			StringBuilder result = new StringBuilder();
			result.AppendLine().AppendLine("Dump transactions......");
			// Reversing the undo stack lists oldest to newest, and the redo stack then yields the
			// next redo first, giving time order; Union drops repeated references.
			foreach (ITransaction tran in _undoStack.Reverse().Union(_redoStack))
			{
				result.AppendFormat("No. {0:D2}:{1}{2}", tran.Id, Environment.NewLine, tran.ToString());
			}
			result.AppendLine("Dump transactions done.");
			return result.ToString();
		}
	}
}
