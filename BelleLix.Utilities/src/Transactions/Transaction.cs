/*
 * Defines the undoable-operation contract and a base class whose Execute and Unexecute do nothing,
 * plus a static indent depth that ToString overrides share to nest their output.
 */
using System;

namespace BelleLix.Utilities.Transactions
{
	public interface ITransaction
	{
		void Execute();
		void Unexecute();

		[CLSCompliant(false)]
		uint Id { get; set; }
	}

	public class Transaction : ITransaction
	{
		public virtual void Execute() { }
		public virtual void Unexecute() { }

		[CLSCompliant(false)]
		public uint Id { get; set; }

		private static int _indentLevel;

		protected static void IndentToString() { _indentLevel++; }
		protected static void UnindentToString() { _indentLevel--; }
		/// <summary>
		/// Level 0 gives a single space because PadLeft never shortens; level 2 gives eight spaces.
		/// </summary>
		protected static string DumpIndent { get { return " ".PadLeft(_indentLevel * 4); } }

		public override string ToString()
		{
			return DumpIndent + base.ToString();
		}
	}
}
