/*
 * Records output connectors and whether each is connected. One object per connector holds its
 * connector type and a flag, and a group keeps these objects in a sorted dictionary keyed by int.
 * The group's two read-only properties scan that dictionary in ascending key order to report the
 * first connected connector's type and whether any connector is connected.
 */
using System.Diagnostics.CodeAnalysis;

namespace Solvimex.Display
{
	/// <summary>ノートPC上の個々のデジタルディスプレイ出力端子について、表示の有無と出力者を保持します。</summary>
	public class DigitalDisplayPortInfo
	{
		#region Properties
		private OutputTechnology _outtech;
		private bool _isconnected;

		public OutputTechnology OutputConnector
		{
			get { return _outtech; }
			set { _outtech = value; }
		}

		public bool IsConnected
		{
			get { return _isconnected; }
			set { _isconnected = value; }
		}
		#endregion

		public DigitalDisplayPortInfo(OutputTechnology outtech, bool isconnected)
		{
			this._outtech = outtech;
			this._isconnected = isconnected;
		}

		public DigitalDisplayPortInfo()
		{
			// Default state: unknown connector, not connected.
			this._outtech = OutputTechnology.Unknown;
			this._isconnected = false;
		}
	}


	/// <summary>
	/// アダプター上の
	/// </summary>
	public class DigitalDisplayGroupInfo
	{
		#region fields
		private System.Collections.Generic.SortedDictionary<int, DigitalDisplayPortInfo> _connectors;
		#endregion

		public DigitalDisplayGroupInfo()
		{
			this._connectors = new System.Collections.Generic.SortedDictionary<int, DigitalDisplayPortInfo>();
		}

		#region Properties
		public System.Collections.Generic.SortedDictionary<int, DigitalDisplayPortInfo> Connectors
		{
			get { return this._connectors; }
		}

		public OutputTechnology OutputConnector
		{
			get
			{
				// SortedDictionary yields its keys in ascending order, so the connected entry with
				// the lowest key wins; if nothing is connected, or the dictionary is empty, the
				// result is Unknown.
				foreach(int i in this._connectors.Keys)
				{
					if(this._connectors[i].IsConnected)
					{
						return (this._connectors[i].OutputConnector);
					}
				}

				return (OutputTechnology.Unknown);
			}
		}

		public bool IsConnected
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				// Returns true at the first connected entry; an empty dictionary gives false.
				foreach(int i in this._connectors.Keys)
				{
					if(this._connectors[i].IsConnected)
					{
						return (true);
					}
				}

				return (false);
			}
		}
		#endregion
	}
}
