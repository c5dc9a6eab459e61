/*
 * The plainest concrete Operation: it only exposes the request given at construction and the
 * response stored on completion.
 */
using System;

namespace Solmera.Dalnoren.Framework
{
    public class SimpleOperation : Operation
    {
        public SimpleOperation(object request, AsyncCallback callback, object asyncState)
            : base(request, callback, asyncState)
        {
        }

        public object Request
        {
            get
            {
                return InnerRequest;
            }
        }

        public object Response
        {
            get
            {
                return InnerResponse;
            }
        }
    }
}
