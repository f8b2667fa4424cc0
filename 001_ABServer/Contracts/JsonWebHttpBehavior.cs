// Lets an operation with two or more complex parameters take the ones besides its body in the query string as JSON
// text (see the head of each contract). The host adds JsonQueryStringBehavior to every endpoint.
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;

namespace ABServer
{
    public class JsonQueryStringConverter : QueryStringConverter
    {
        public override bool CanConvert(Type type)
        {
            return true;
        }

        public override object ConvertStringToValue(string parameter, Type parameterType)
        {
            if (base.CanConvert(parameterType))
            {
                return base.ConvertStringToValue(parameter, parameterType);
            }
            if (string.IsNullOrEmpty(parameter))
            {
                return null;
            }
            var serializer = new DataContractJsonSerializer(parameterType);
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(parameter)))
            {
                return serializer.ReadObject(stream);
            }
        }

        public override string ConvertValueToString(object parameter, Type parameterType)
        {
            if (base.CanConvert(parameterType))
            {
                return base.ConvertValueToString(parameter, parameterType);
            }
            if (parameter == null)
            {
                return null;
            }
            var serializer = new DataContractJsonSerializer(parameterType);
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, parameter);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }

    public class JsonQueryStringBehavior : WebHttpBehavior
    {
        protected override QueryStringConverter GetQueryStringConverter(OperationDescription operationDescription)
        {
            return new JsonQueryStringConverter();
        }
    }
}
