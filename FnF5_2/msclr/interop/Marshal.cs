/*
 * Manages native memory created while marshaling strings. A marshal_context collects objects in a
 * list, and when it is disposed it disposes each listed item that implements IDisposable, in list
 * order. Each node class owns one native buffer. The wide-string node allocates its buffer from a
 * managed string and hands the pointer to its caller. Both nodes release the buffer from
 * Dispose(bool) whatever its argument, so the finalizer path releases it as well.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace msclr.interop
{
	/// <summary>Base class of marshaling context nodes</summary>
	internal class context_node_base
	{
		public static bool _Needs_Context = true;

		public context_node_base()
		{
		}
	}

	/// <summary>Holds the marshaled objects and releases them on dispose</summary>
	internal class marshal_context : IDisposable
	{
		internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

		public marshal_context()
		{
		}

		private void CleanUp()
		{
			foreach (object item in _clean_up_list)
			{
				IDisposable disposable = item as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			// Items are disposed only through an explicit Dispose, because this class has no
			// finalizer that calls this method.
			if (disposing)
			{
				CleanUp();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public class internal_marshaler
		{
			public internal_marshaler()
			{
			}
		}
	}

	/// <summary>Context node for a native narrow string</summary>
	internal class context_node_char : context_node_base, IDisposable
	{
		private unsafe sbyte* _ptr;

		~context_node_char()
		{
			Dispose(false);
		}

		private unsafe void Release()
		{
			Module1.dhu((void*)_ptr);
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			// Releases whatever the value of disposing, because the finalizer also ends up here.
			Release();
		}

		public void Dispose()
		{
			Dispose(true);
			// Suppressing finalization after the release stops the finalizer from releasing the
			// same pointer a second time.
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>Context node for a native wide string</summary>
	internal class context_node_wchar : context_node_base, IDisposable
	{
		private IntPtr _ip;

		public unsafe context_node_wchar(char** _to_object, string _from_object)
		{
			// Copies the string into an unmanaged UTF-16 buffer and writes its address into the
			// caller's pointer, which stays valid only until this node frees the buffer.
			_ip = Marshal.StringToHGlobalUni(_from_object);
			*_to_object = (char*)_ip.ToPointer();
		}

		~context_node_wchar()
		{
			Dispose(false);
		}

		private void FreeBuffer()
		{
			if (_ip != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(_ip);
			}
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			FreeBuffer();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
