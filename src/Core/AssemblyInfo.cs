[assembly: System.Runtime.InteropServices.Guid("0B32DBA0-0CF6-4E59-9521-48BB10FA543A")]
