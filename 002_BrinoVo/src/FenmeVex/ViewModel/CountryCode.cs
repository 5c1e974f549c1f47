/*
 * Pairs a dialing prefix with a country name for display. The two-argument constructor prepends
 * "+" to the given code, and the parameterless one uses defaultCode and a fixed country name.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using log4net;
using FenmeVex.Common;
using FenmeVex.Service;
namespace FenmeVex.ViewModel
{
    public class CountryCode{
        public CountryCode(String code,String name)
        {
            this.Code = "+" + code;
            this.CountryName = name;

        }
        public CountryCode()
        {
            this.Code = defaultCode;
            this.CountryName = "中国";

        }
        public String defaultCode = "+86";
        public String Code { get; set;}
        public String CountryName { get; set; }

    }

}
