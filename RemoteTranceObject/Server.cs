/*
 * Holds status fields that remoting clients reach by reference, so every client changes the same
 * instance.
 */
using System;

namespace RemoteTranceObject {
    public class Server : MarshalByRefObject {
        public Int32 m_status = 0;
        public bool m_stat_auto = false;
        public bool m_stat_begin = false;
        public Int32 m_adr_cnt = 0;
    }
}
