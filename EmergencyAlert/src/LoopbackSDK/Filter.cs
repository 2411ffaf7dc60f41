namespace LoopbackSDK
{
	/// <summary>
	/// A LoopBack query filter; serialized it reads {"where":{"sent":{"gt":VALUE}}}.
	/// </summary>
	public class Filter
	{
		public Filter (object where)
		{
			this.where = where;
		}

		public object where { get; set; }
	}

	public class Where<T>
	{
		public Where (T sent)
		{
			this.sent = sent;
		}

		public T sent { get; set; }
	}

	public class Parameters<T>
	{
		public Parameters (T gt)
		{
			this.gt = gt;
		}

		public T gt { get; set; }
	}
}
