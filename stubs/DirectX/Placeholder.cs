namespace Microsoft.DirectX { }
