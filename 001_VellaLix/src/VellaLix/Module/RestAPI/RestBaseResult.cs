namespace VellaLix.Module.RestAPI
{   
    /// <summary>
	/// Common response entity
    /// </summary>
    public class RestBaseResult<T>
    {
          /// <summary>
          /// 返回信息: "SUCCESS" 或者错误信息
          /// </summary>
        public string info;

          /// <summary>
          /// Response status,0 is success and 1 is failed
          /// </summary>
        public int status;

          /// <summary>
          /// Response entity
          /// </summary>
        public T data;
    }
}
