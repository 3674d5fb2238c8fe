// Stand-in for DirectShowLib's filter-graph interfaces and the DirectShow objects behind them
// (DirectShowLib-2005.dll over quartz.dll / qedit.dll). The graph takes its filters, and its run
// and window calls succeed; with no capture device there is never a source to render, so stream
// building reports VFW_E_NO_CAPTURE_HARDWARE and the sample grabber is never connected.
using System;
using System.Runtime.InteropServices.ComTypes;

namespace DirectShowLib
{
    public interface IBaseFilter
    {
    }

    public interface IFileSinkFilter
    {
    }

    public interface IGraphBuilder
    {
        int AddFilter(IBaseFilter filter, string name);
    }

    public interface IFilterGraph2 : IGraphBuilder
    {
        int AddSourceFilterForMoniker(IMoniker moniker, IBindCtx bindContext, string filterName, out IBaseFilter filter);
    }

    public interface ICaptureGraphBuilder2
    {
        int SetFiltergraph(IGraphBuilder graph);
        int RenderStream(Guid pinCategory, Guid mediaType, object source, IBaseFilter compressor, IBaseFilter renderer);
        int SetOutputFileName(Guid type, string fileName, out IBaseFilter multiplexer, out IFileSinkFilter sink);
    }

    public interface IMediaControl
    {
        int Run();
        int Stop();
    }

    public interface IVideoWindow
    {
        int put_Owner(IntPtr owner);
        int put_WindowStyle(WindowStyle windowStyle);
        int SetWindowPosition(int left, int top, int width, int height);
        int put_Visible(OABool visible);
    }

    public interface ISampleGrabber
    {
        int SetMediaType(AMMediaType mediaType);
        int GetConnectedMediaType(AMMediaType mediaType);
        int SetBufferSamples(bool bufferThem);
        int GetCurrentBuffer(ref int bufferSize, IntPtr buffer);
    }

    internal static class HResult
    {
        public const int S_OK = 0;
        public const int E_INVALIDARG = unchecked((int)0x80070057);
        public const int VFW_E_NOT_CONNECTED = unchecked((int)0x80040209);
        public const int VFW_E_NO_CAPTURE_HARDWARE = unchecked((int)0x80040218);
    }

    /// <summary>The filter graph manager; also its IMediaControl and IVideoWindow.</summary>
    public class FilterGraph : IFilterGraph2, IMediaControl, IVideoWindow
    {
        public int AddFilter(IBaseFilter filter, string name)
        {
            return filter == null ? HResult.E_INVALIDARG : HResult.S_OK;
        }

        public int AddSourceFilterForMoniker(IMoniker moniker, IBindCtx bindContext, string filterName, out IBaseFilter filter)
        {
            // Monikers come only from DsDevice, which finds no device.
            filter = null;
            return moniker == null ? HResult.E_INVALIDARG : HResult.VFW_E_NO_CAPTURE_HARDWARE;
        }

        public int Run()
        {
            return HResult.S_OK;
        }

        public int Stop()
        {
            return HResult.S_OK;
        }

        public int put_Owner(IntPtr owner)
        {
            return HResult.S_OK;
        }

        public int put_WindowStyle(WindowStyle windowStyle)
        {
            return HResult.S_OK;
        }

        public int SetWindowPosition(int left, int top, int width, int height)
        {
            return HResult.S_OK;
        }

        public int put_Visible(OABool visible)
        {
            return HResult.S_OK;
        }
    }

    /// <summary>The capture graph builder.</summary>
    public class CaptureGraphBuilder2 : ICaptureGraphBuilder2
    {
        private IGraphBuilder graph;

        public int SetFiltergraph(IGraphBuilder graph)
        {
            if (graph == null)
                return HResult.E_INVALIDARG;
            this.graph = graph;
            return HResult.S_OK;
        }

        public int RenderStream(Guid pinCategory, Guid mediaType, object source, IBaseFilter compressor, IBaseFilter renderer)
        {
            // The only source of a capture stream is a device filter, and there is none.
            return source == null || graph == null ? HResult.E_INVALIDARG : HResult.VFW_E_NO_CAPTURE_HARDWARE;
        }

        public int SetOutputFileName(Guid type, string fileName, out IBaseFilter multiplexer, out IFileSinkFilter sink)
        {
            multiplexer = null;
            sink = null;
            return string.IsNullOrEmpty(fileName) || graph == null ? HResult.E_INVALIDARG : HResult.VFW_E_NO_CAPTURE_HARDWARE;
        }
    }

    /// <summary>The sample grabber filter; it is never connected to a source here.</summary>
    public class SampleGrabber : ISampleGrabber, IBaseFilter
    {
        public int SetMediaType(AMMediaType mediaType)
        {
            return mediaType == null ? HResult.E_INVALIDARG : HResult.S_OK;
        }

        public int GetConnectedMediaType(AMMediaType mediaType)
        {
            return HResult.VFW_E_NOT_CONNECTED;
        }

        public int SetBufferSamples(bool bufferThem)
        {
            return HResult.S_OK;
        }

        public int GetCurrentBuffer(ref int bufferSize, IntPtr buffer)
        {
            return HResult.VFW_E_NOT_CONNECTED;
        }
    }
}
