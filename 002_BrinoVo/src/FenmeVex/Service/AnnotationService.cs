/*
 * A lazily created single instance that holds annotation state for the call screen and passes each
 * annotation command on to the service returned by NemoServiceFactory.getNemoService().
 * StartAnnotation and StopAnnotation set IsAnnotationOpenBySelf before passing the call on, so the
 * flag reflects the local choice as soon as the command is issued. EnableAnnotation works out its
 * answer again on every read from the content service's dual stream type and
 * ForbidOthersAnnotateEnable. The other state is kept in plain properties that callers read and
 * write.
 */
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using WinXYSDK;

using log4net;

using VellaLix.Service.RestAPI;
using FenmeVex.View.Utils;
using VellaLix.Service;
using VellaLix.Module;
using VellaLix.Module.RestAPI;

using FenmeVex.View;

namespace FenmeVex.Service
{
    public class AnnotationService
    {
        private static readonly ILog Log = LogManager.GetLogger("AnnotationService");
        /// <summary>
        /// Lazy&lt;T&gt; with the default thread-safety mode runs the factory once, even if the
        /// first GetService calls happen at the same time.
        /// </summary>
        private static readonly Lazy<AnnotationService> Lazy = new Lazy<AnnotationService>(() => new AnnotationService());

        public static AnnotationService GetService()
        {
            return Lazy.Value;
        }

        //AnnotationStateInfo为有需要加载的批注人列表，需有其他人批注
        public bool IsAnnotationOpenBySelf { get; set; } = false;

        public bool ForbidOthersAnnotateEnable { get; set; } = false;

        //所有人批注的info,参照AnnotationStateInfo
        public AnnotationStateInfoManaged AnnotationStateInfo { get; set; } = new AnnotationStateInfoManaged();
        // 批注时视频流信息，参照VideoStreamAnnotationInfo
        public VideoStreamInfoManagedAnnotation AnnotationVideoStreamInfo { get; set; } = new VideoStreamInfoManagedAnnotation();

        public bool IsManualOpenAnnotation { get; set; } = false;

        //是否能批注,推送配置-警示
        //当同时有普通辅流和批注辅流时 不能批注
        private bool mEnableAnnotation = true;

        //default width =3
        public int  CurrentAnnoWidth { get; set; } = 3;
        /// <summary>
        /// A private constructor leaves GetService as the only way to obtain the instance.
        /// </summary>
        private AnnotationService()
        {
            
        }

        public Rectangle RectAnotation { get; set; }
        public Rectangle Rect       { get; set; }


        /// <summary>
        /// The getter recomputes and stores mEnableAnnotation on each read, so it is based on the
        /// state at the time of the read.
        /// </summary>
        public bool EnableAnnotation
        {
            get
            {
                // Sharing local media or a media URL turns annotation off; for example, MediaUrl
                // gives false, while any other sharing type gives true at this step.
                if (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.MediaLocal
                    || ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.MediaUrl)
                {
                    mEnableAnnotation = false;
                }
                else
                {
                    mEnableAnnotation = true;
                }
               

                // This check runs after the stream-type check, so when ForbidOthersAnnotateEnable
                // is true the result is false whatever the sharing type.
                if (ForbidOthersAnnotateEnable)
                    mEnableAnnotation = false;
                Log.Info(string.Format("_bEnableAnnotation :{0}", mEnableAnnotation));
                return mEnableAnnotation;
            }
            set 
            {
                mEnableAnnotation = value;
            }
        }

        public void DisconnectAnnotationWs()
        {
            NemoServiceFactory.getNemoService().disconnectAnnotationWs();
        }
        //开启批注
        public void StartAnnotation(int callIndex)
        {
            // The flag is set before the service call, so it is already true while the start
            // request is being handled.
            IsAnnotationOpenBySelf = true;
            NemoServiceFactory.getNemoService().startAnnotation(callIndex);
        }
        //关闭批注
        public void StopAnnotation(int callIndex)
        {
            // The flag is cleared before the stop request is sent, the same order as in
            // StartAnnotation.
            IsAnnotationOpenBySelf = false;
            NemoServiceFactory.getNemoService().stopAnnotation(callIndex);
        }
        //返回界面批注状态改变时，更新批注面板//批注人变化时
        public void UpdateAnnotation(AnnotationStateInfoManaged info, bool mIsOpenBySelf)
        {
            NemoServiceFactory.getNemoService().updateAnnotation(info, mIsOpenBySelf);
        }
        //新画笔开始
        public void StartAnnotationDrawing(string color, int width, List<System.Windows.Point> pointList, string cid = "")
        {
            // Only color, width and the first points of a stroke are passed on here; later points
            // of the same stroke go through ContinueAnnotationDrawing.
            NemoServiceFactory.getNemoService().startAnnotationDrawing(color, width, pointList, "");
        }
        //新画笔连续绘画
        public void ContinueAnnotationDrawing(List<System.Windows.Point> pointList, bool isComplete, string cid = "")
        {
            // isComplete marks the final batch of points for the current stroke.
            NemoServiceFactory.getNemoService().continueAnnotationDrawing(pointList, isComplete, "");
        }

        //标记远端批注回调。
        public void NotifyAnnotationRecved(string cid)
        {
            NemoServiceFactory.getNemoService().notifyAnnotationRecved(cid);
        }
        //设置开始批注是否会清除批注
        public void SetStartAnnotationWithClear(bool clear)
        {
            NemoServiceFactory.getNemoService().SetStartAnnotationWithClear(clear);
        }
        //清除当前视频画面的所有批注
        public void ClearAnnotation()
        {
            NemoServiceFactory.getNemoService().clearAnnotation();
        }
    }
}
